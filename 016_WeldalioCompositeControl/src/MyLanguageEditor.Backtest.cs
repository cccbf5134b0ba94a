/*
 * Click handler that opens the strategy backtest page for an indicator after a chain of checks. It
 * takes the indicator from the clicked icon's data context or from the editor's current item. It
 * rejects Python cloud indicators, then runs the parse-and-calculate check and a pre-parse for
 * trade functions. It saves drafts, rejects saved indicators that are not cloud-synced, and
 * fetches the stored backtest id for paid indicators before handing off to
 * StrategyRunWindowManager. As an async void handler, it logs any exception instead of throwing
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk.Indicator;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Jalsavan.Sdk;
using IndicatorHelper = Weldalio.Sdk.Indicator.IndicatorHelper;
using IndicatorCloudEnum = Weldalio.Sdk.IndicatorCloudEnum;

namespace Weldalio.CompositeControl;

public partial class MyLanguageEditor : Border, IFuncEditor
{
    private async void strategyRunIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            LeftTreeViewItemViewModel viewModel;
            if (sender is WeldalioIcon btn && btn.DataContext is LeftTreeViewItemViewModel)
            {
                viewModel = btn.DataContext as LeftTreeViewItemViewModel;
            }
            else
            {
                // Other senders, such as a TextBlock, fall back to the editor's current item. If
                // there is no item, the click ends.
                viewModel = TryGetCurrentViewModel(out var viewModel1) ? viewModel1 : null;
            }
            if(viewModel == null)
                return;
            // Parameters are always read for the day period and serialized to JSON for the
            // pre-parse step.
            List<IndicatorParamModel> lstParams = IndicatorParameterManager.Instance.GetIndicatorParamModels(viewModel.IndicatorId, Periods.day);
            var standardParam = JsonHelper.SerializeObjectByModel(lstParams);
            var srcCode = _currentFormulaEditor.Text;
            var isOtherLanguage = false;
            // Only cloud-synced indicators (IsCloudSync == 1) are checked for language. When the
            // source is encrypted and a user id is known, the text sent to the pre-parse becomes
            // the stored source, DES-encrypted with the user id and Base64-encoded, instead of the
            // editor text.
            if (viewModel.IsCloudSync == 1)
            {
                var indicatorModel = IndicatorConfig.GetIndicatorModelById(viewModel.IndicatorId);
                if (indicatorModel != null)
                {
                    isOtherLanguage = indicatorModel.SourceCodeLang == IndicatorCloudEnum.IndicatorLanguageTypeEnum.Python.GetDescription();
                    if (indicatorModel.SourceCodeEncrypt && !string.IsNullOrEmpty(NewProtocol.CurrentToken.UserId))
                    {
                        srcCode = Weldalio.Util.CryptoUtil.Cryptography.DesEncryptBase64(NewProtocol.CurrentToken.UserId, indicatorModel.SourceCode);
                    }
                }
            }
            if (isOtherLanguage)
            {
                MessageTipWindowShow.GlobalTipShow("源码中无交易函数", TipIconKeys.Warning);
                return;
            }
            var check = await GetIndicatorParseAndCalResultAsync();
            if (!check)
                return;
            bool isMatchTrade = false;
            var isContainTradeFunc = IndicatorHelper.IsPreParseContains(srcCode, standardParam, "IsContainsTradeFunction", ref isMatchTrade);
            // When isMatchTrade stays false, the click ends with no message. Only when it is set
            // does the result choose between the warning and going on.
            if (!isMatchTrade)
                return;
            if (!isContainTradeFunc)
            {
                MessageTipWindowShow.GlobalTipShow("源码中无交易函数", TipIconKeys.Warning);
                return;
            }
            // Drafts take the current editor text and are saved before the page opens.
            if (viewModel.IsDraft)
            {
                viewModel.SourceCode = _currentFormulaEditor.Text;
                await SaveCurrentIndicatorAsync(viewModel, true);
            }

            // A saved indicator that is not cloud-synced is refused, unless the click came from a
            // TextBlock.
            if (!viewModel.IsDraft && viewModel.IsCloudSync != 1 && !(sender is TextBlock))
            {
                MessageTipWindowShow.GlobalTipShow("本地指标不支持回测", TipIconKeys.Warning);
                return;
            }
            var indicatorType = viewModel.IndicatorTypeVM;
            // The page opens with "editor" for drafts and for TextBlock clicks, and with "index"
            // otherwise.
            var menuValue = viewModel.IsDraft ? "editor" : "index";
            if (sender is TextBlock)
                menuValue = "editor";
            var backTestId = string.Empty;
            //只有付费指标请求接口，其他的类型传默认值
            if (indicatorType == IndicatorCloudEnum.IndicatorTypeEnum.Paid.GetDescription())
            {
                // The request uses a forced cookie and a 4000 timeout. An empty reply ends the
                // click without opening the page.
                var cookie = await CookieManager.ForceGetCookie();
                var json = await HttpHelper.HttpGetStringAsync(
                    string.Format(HttpManager.GetReplaceUrl(UrlType.BackTestIndicatorCloudInfo),
                        viewModel.IndicatorId),
                    "application/x-www-form-urlencoded", 4000, null, cookie, _headerDic);
                if (string.IsNullOrEmpty(json))
                    return;
                // back_test_result holds a JSON string that is parsed again for back_id. If it is
                // missing, backTestId stays empty.
                var backTestResult = JsonHelper.GetJObjectByString(json)?["data"]?["back_test_result"]?.ToString();
                if (!string.IsNullOrEmpty(backTestResult))
                {
                    var jsonObj = JsonHelper.GetJObjectByString(backTestResult);
                    backTestId = jsonObj?["back_id"]?.ToString() ?? string.Empty;
                }
            }
            StrategyRunWindowManager.Instance.OpenStrategyDetailPage(_localSecurity, viewModel.IndicatorId,
                viewModel.IndicatorVersion.ToString(), indicatorType, menuValue, _parentWindow, backTestId);
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "MyLanguageEditor.strategyRunIcon_PreviewMouseLeftButtonDown");
        }
    }
}
