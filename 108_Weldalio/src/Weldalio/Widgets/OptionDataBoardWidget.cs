/*
 * Hosts an option board control under a semi-transparent mask and connects the board to chart
 * linkage. Incoming securities, set through the security setter or ISecuritySettable, are resolved
 * to an underlying future or spot contract and applied to the board as a kind and month selection;
 * when no options exist, the mask is shown instead. Month and option selections made on the board
 * go out through ChartLinkageManager, but only when the widget sits inside a DiyWidgetContainer.
 * _security and _extraText hold the last applied selection, while _isSelfLinkage and
 * _isOptionMonthLink keep the widget's own changes from being broadcast back.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using static Weldalio.CompositeControl.OptionControl.OptionDataFilterBaseCtl;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 期权下标数据图形版（含其他类型联动，带筛选条件）
    /// </summary>
    public class OptionDataBoardWidget : Widget, IDiyConfig,  IOptionKindMonthLinkage, IOptionKindMonthSettable, ISecuritySettable
    {
        /// <summary>
        /// 期权下标图形版
        /// </summary>
        private OptionDataBoardCtl _optionDataBoard;

        /// <summary>
        /// 无对应期权时的遮罩
        /// </summary>
        private Border _maskBoard;

        public override bool isLogicSealMember { get; set; }


        /// <summary>
        /// Cleared only while SetOptionKindMonth applies an incoming month linkage, so a month
        /// change the board raises during that call is not sent out again as month linkage.
        /// </summary>
        private bool _isOptionMonthLink = true;
        /// <summary>
        /// Set only around the security linkage sent from an option selection; while it is true,
        /// the security setter stores a value without resolving it again.
        /// </summary>
        private bool _isSelfLinkage = false;
        /// <summary>
        /// Extra tag of the last applied selection: the main-contract tag, the serial text, or
        /// empty. It is compared with new tags to decide whether month linkage is sent.
        /// </summary>
        private string _extraText = string.Empty;

        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // A null or bad value is not stored; it only hides the mask, leaving the board's
                // current selection as it is.
                if (!Security.IsNullOrBad(value))
                {
                    if (_security != value)
                    {
                        _security = value;
                        //若是本身合约代码联动传过来的，则只处理选定月份改变，选种类及选择月份的处理由选择合约本身处理
                        if (!_isSelfLinkage)
                        {
                            // The task is discarded, so SetSelectedSecurityAsync logs its own
                            // exceptions; the setter returns before the board is updated.
                            _ = SetSelectedSecurityAsync(value);
                        }
                    }
                }
                else
                {
                    _maskBoard.Visibility = Visibility.Collapsed;
                }
            }
        }

        private Grid _mainGrid = new Grid();

        private Security _security;

        Security ISecuritySettable.Security { get => security; set => security = value; }
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public string GetConfig()
        {
            // Null-conditional because the board may be missing; the result is then null rather
            // than an exception.
            return _optionDataBoard?.ConfigJson;
        }

        public void SetConfig(string config)
        {
            _optionDataBoard?.SetConfigJson(config);
            // The view is rebuilt only after the new configuration is applied, so it reflects the
            // settings just loaded.
            _optionDataBoard?.InitViewData();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="ownerWindow"></param>
        /// <param name="isDiy"></param>
        /// <param name="isOnlyAnalysis">是否只是没有筛选条件的分析视图</param>
        public OptionDataBoardWidget(LayoutWindow ownerWindow, bool isDiy, bool isOnlyAnalysis)
        {
            // Starts collapsed, so the board is usable until a security is found to have no
            // options.
            _maskBoard = new Border() { Visibility = Visibility.Collapsed };
            _optionDataBoard = new OptionDataBoardCtl(ownerWindow, isDiy, isOnlyAnalysis);
            _maskBoard.Background = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.L1, 0.7);
            var tip = new TextBlock()
            {
                Text = "此合约暂无对应期权合约",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            tip.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Bigger);
            tip.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            _maskBoard.Child = tip;
            // The mask is added after the board, so the Grid draws it on top and it covers the
            // board when visible.
            _mainGrid.Children.Add(_optionDataBoard);
            _mainGrid.Children.Add(_maskBoard);

            Child = _mainGrid;

            _optionDataBoard.MonthSelectionChangedEvent += OptionDataBoard_MonthSelectionChangedEvent;
            _optionDataBoard.OptionSecuritySelectionChangedEvent += OptionDataBoard_OptionSecuritySelectionChangedEvent;

            // Registers for month linkage; Dispose removes this registration again.
            ChartLinkageManager.GetInstance().AddOptionMonthLinkWidget(this);
        }

        /// <summary>
        /// 选中月份联动
        /// </summary>
        /// <param name="marketName"></param>
        /// <param name="kindName"></param>
        /// <param name="displayedText"></param>
        /// <param name="extraText"></param>
        /// <param name="security"></param>
        private void OptionDataBoard_MonthSelectionChangedEvent(string marketName,string kindName,string displayedText,string extraText, Security security)
        {
            // Each OptionLinkageParam read also refreshes the container group and hash codes, so
            // the stored parameter always carries the current placement.
            OptionLinkageParam.MarketName = marketName;
            OptionLinkageParam.OptionKindName = kindName;
            OptionLinkageParam.DisplayText = displayedText;
            OptionLinkageParam.ExtraText = extraText;
            OptionLinkageParam.SelectedSecurity = security;

            DiyWidgetContainer parentContainer = GetParentContainer();
            if (parentContainer != null)
            {
                if (_isOptionMonthLink)
                {
                    // Month linkage goes out when the security is null or bad, belongs to one of
                    // the four Shanghai or Shenzhen index or fund markets, or when the extra tag
                    // changed. Switching between two months of the same plain future keeps the tag
                    // empty and is not broadcast; switching from the main contract to a serial tag
                    // is.
                    if (Security.IsNullOrBad(security) || (security.Market.IsOneOf(new Market[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.ShanghaiFund, Markets.ShenzhenFund })) || _extraText != extraText)
                    {
                        ChartLinkageManager.GetInstance().NotifyOptionMonthLinkage(OptionLinkageParam); //主力连续合约变更才进行联动
                    }
                }
                // Security linkage is sent only for a good security that differs from the one last
                // stored, so repeated events for the same contract notify once.
                if (!Security.IsNullOrBad(security) && (_security != security))
                {
                    ChartLinkageManager.GetInstance().NotifySecurityLinkage(parentContainer.GetLinkageRangeParam(), security);
                }
            }
            // Stored even when there is no parent container, so the next comparison uses this
            // selection.
            _security = security;
            _extraText = extraText;
        }

        /// <summary>
        /// 选中期权合约联动
        /// </summary>
        /// <param name="security"></param>
        private void OptionDataBoard_OptionSecuritySelectionChangedEvent(Security security)
        {
            DiyWidgetContainer parentContainer = GetParentContainer();
            if (parentContainer != null)
            {
                // Strategy-market selections and null or bad securities are not linked, and the
                // parent container keeps its current security.
                if ((Security.IsNullOrBad(security)) || (security.Market == Markets.OptionStrategy))
                {
                    return;
                }
                // The flag is set before both the container update and the notification, so any
                // re-entry into the security setter during them skips resolving again.
                _isSelfLinkage = true;
                parentContainer.SelectedSecurity = security;
                ChartLinkageManager.GetInstance().NotifySecurityLinkage(parentContainer.GetLinkageRangeParam(), security);
                _isSelfLinkage = false;
            }
        }

        /// <summary>
        /// 获取父级窗口
        /// </summary>
        /// <returns></returns>
        private DiyWidgetContainer GetParentContainer()
        {
            // Matches exactly three levels: the direct parent, then a TabControl, then a
            // DiyWidgetContainer. Any other layout yields null, which turns off all outgoing
            // linkage.
            FrameworkElement parent1 = Parent as FrameworkElement;
            if (parent1 != null)
            {
                TabControl parent2 = parent1.Parent as TabControl;
                if (parent2 != null)
                {
                    DiyWidgetContainer parentContainer = parent2.Parent as DiyWidgetContainer;
                    if (parentContainer != null)
                    {
                        return parentContainer;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// 根据合约设置选中的种类和月份
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        private async Task SetSelectedSecurityAsync(Security security)
        {
            try
            {
                // Stays BadSecurity unless a target is found; a bad target is caught by the
                // null-or-bad check below.
                Security targetSecurity = Security.BadSecurity;
                // Setting the future already selected on the board needs no reload, only hiding
                // the mask.
                if (Security.IsGood(_optionDataBoard.SelectedFutureSecurity) && security.Equals(_optionDataBoard.SelectedFutureSecurity))
                {
                    //说明选中的合约已经对应了期权且选中
                    _maskBoard.Visibility = Visibility.Collapsed;
                    return;
                }
                if (security.Market.IsOption())
                {
                    //不是期货则需要找到对应的最接近的期货合约
                    targetSecurity = await OptionCommon.GetTargetSecurityAsync(security);
                    //期货对应的标识，比如是否月合约还是主力合约，如果只是期货跳过判断，因为期货来回切有刷新
                    string mExtraText = security.Market.IsSerialOption() ? OptionCommon.SerialText : string.Empty;
                    // Returns early only when the mapped underlying is already selected, is future
                    // or spot, and has the same serial tag; a serial option on an already shown
                    // future still reloads, because its tag differs.
                    if (targetSecurity.Equals(_optionDataBoard.SelectedFutureSecurity) && targetSecurity.Market.IsFutureOrSpot() && mExtraText == _extraText)
                    {
                        //说明选中的合约已经对应了期权且选中
                        _maskBoard.Visibility = Visibility.Collapsed;
                        return;
                    }
                    if (Security.IsNullOrBad(targetSecurity))
                    {
                        //说明没有获取到对应的期货合约，则无任何期权可选，不显示控件，置灰控件
                        _maskBoard.Visibility = Visibility.Visible;
                        return;
                    }
                }
                else
                {
                    targetSecurity = security;
                }

                // The target market must have option markets mapped in OptionMarketDic; otherwise
                // the mask marks the board unavailable.
                if (OptionCommon.OptionMarketDic.ContainsKey(targetSecurity.Market))
                {
                    //为期货则寻找最合适的期权合约进行选中
                    if (_optionDataBoard != null)
                    {
                        //由于可能合约无期权合约组合，所以需要取第一个期权种类及其第一个月份
                        if (await OptionCommon.ContainedOptionSecutrityAsync(targetSecurity))
                        {
                            OptionKind kind = OptionCommon.GetFutureOptionKind(targetSecurity);
                            // With no option kind the method returns without changing the mask, so
                            // the mask keeps its previous visibility.
                            if (kind == null)
                                return;
                            string code = targetSecurity.Code.ToString();
                            string extraText = string.Empty;
                            if (code.Contains(OptionCommon.ZHULIANCODE))
                            {
                                // A continuous code is replaced by the current main contract code
                                // before a month is read from it, and the selection is tagged as
                                // main contract.
                                code = await OptionCommon.ReplaceToMainCodeAsync(code);

                                extraText =  ZHULI;//主力期货的需要特殊处理
                            }
                            else if (MainContractClass.Getinstance().IsMainContract(targetSecurity))
                            {
                                extraText = ZHULI;//主力期货的需要特殊处理
                            }
                            // Checked on the incoming security rather than the target, so a serial
                            // option overrides any main-contract tag.
                            if (OptionCommon.IsSerialOption(security))
                            {
                                extraText = OptionCommon.SerialText;
                            }
                            string month = OptionCommon.GetMonthFromCode(code);
                            //若无满足条件的合约，则不存在月份且代码=“1”
                            _maskBoard.Visibility = Visibility.Collapsed;
                            // When no month can be read from the code, or the target is not future
                            // or spot, the month is taken from the incoming option's code instead.
                            if (month == "1" || !targetSecurity.Market.IsFutureOrSpot())
                            {
                                month = await OptionCommon.GetMonthFromOptionCodeAsync(security);
                            }
                            // Set before the await so that a month change the board raises while
                            // applying sees the same tag and does not send month linkage.
                            _extraText = extraText; //在SetSelectionKindAndMonthAsync之前先赋值extraText
                            await _optionDataBoard.SetSelectionKindAndMonthAsync(kind.market_code, kind.display_name, month, extraText, targetSecurity);
                        }
                        else
                        {
                            //无期权合约，不可用
                            _maskBoard.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    //非期货、指数，不可用
                    _maskBoard.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the mask keeps whatever visibility it had when the
                // exception was thrown.
                APMLogger.AddQuoteExceptionAndLocal(ex, "Option SetSelectedSecurityAsync", "");
            }
        }




        /// <summary>
        /// 设置选中的种类和月份
        /// </summary>
        /// <param name="marketName"></param>
        /// <param name="optionKindName"></param>
        /// <param name="displayText"></param>
        /// <param name="extraText"></param>
        /// <param name="selectedSecurity"></param>
        /// <returns></returns>
        public async Task SetOptionKindMonth(string marketName, string optionKindName, string displayText, string extraText, Security selectedSecurity)
        {
            try
            {
                if (_optionDataBoard == null)
                    return;

                _isOptionMonthLink = false;
                // _security is assigned first, so the security getter used below returns
                // selectedSecurity.
                _security = selectedSecurity;
                OptionLinkageParam.MarketName = marketName;
                OptionLinkageParam.OptionKindName = optionKindName;
                OptionLinkageParam.DisplayText = displayText;
                OptionLinkageParam.ExtraText = extraText;
                OptionLinkageParam.SelectedSecurity = security;
                // Uses the linkage values directly and does not resolve a target future, unlike
                // the path for incoming securities.
                await _optionDataBoard.SetSelectionKindAndMonthAsync(marketName, optionKindName, displayText, extraText, selectedSecurity);
                _isOptionMonthLink = true;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Option SetOptionKindMonth error:"+ex.ToString(), "");
            }
        }

        public OptionKindMonthLinkageParam OptionLinkageParam
        {
            get
            {
                // Created lazily and reused, so every caller receives the same instance.
                if (_optionLinkageParam == null)
                {
                    _optionLinkageParam = new OptionKindMonthLinkageParam();
                }

                DiyWidgetContainer parentContainer = GetParentContainer();
                if (parentContainer != null)
                {
                    _optionLinkageParam.DiyGroupName = parentContainer.Group;
                    // The hash code is 0 when the container is not in a window; without a
                    // container, the previous group and hash values remain.
                    _optionLinkageParam.DiyPageHashCode = Window.GetWindow(parentContainer)?.GetHashCode() ?? 0;
                    _optionLinkageParam.DiyContainerHashCode = parentContainer.GetHashCode();
                }

                return _optionLinkageParam;
            }
        }

        private OptionKindMonthLinkageParam _optionLinkageParam;

        public override void Dispose()
        {
            // Unsubscribes and unregisters before disposing the board, so no linkage or board
            // event reaches a disposed widget.
            _optionDataBoard.MonthSelectionChangedEvent -= OptionDataBoard_MonthSelectionChangedEvent;
            _optionDataBoard.OptionSecuritySelectionChangedEvent -= OptionDataBoard_OptionSecuritySelectionChangedEvent;
            ChartLinkageManager.GetInstance().RemoveOptionMonthLinkWidget(this);

            _optionDataBoard.Dispose();
            base.Dispose();
        }
    }
}
