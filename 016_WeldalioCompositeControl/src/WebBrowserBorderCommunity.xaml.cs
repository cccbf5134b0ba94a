/*
 * Panel with two tabs, community and draw line, above a CEF browser showing a web page for the
 * current security. The two selection properties exclude each other: setting one true sets the
 * other false, and each restyles its own label and underline. NavigateToCommunityWeb stores the
 * security and, when the panel is visible, navigates either to a stock-comment URL for the
 * draw-line tab or to a comments URL whose variety code and name depend on the market.
 * IsVisibleChanged replays the stored security when the panel is shown, and Dispose releases the
 * browser.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp;
using Jalsavan.Sdk;
using Weldalio.Interface.Rpc;
using Flight.Base;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Core;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.Bratenor;

using WeldalioIcon = Weldalio.UI.Controls.WeldalioIcon;
using Weldalio.UI.Controls;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;


namespace Weldalio.CompositeControl;

/// <summary>
/// WebBrowserBorderCommunity.xaml 的交互逻辑
/// </summary>
public partial class WebBrowserBorderCommunity : IDisposable
{
    private readonly CefWPFBrowser _communityWebBrowser = new(
        DispatchType.WeldalioCef,
        DispatchType.Util,
        DispatchType.Quote,
        DispatchType.CefExternal,
        DispatchType.external,
        DispatchType.Passport)
    {
        isNeedThemeColorChangedReload = true
    };

    private Security _security = Security.BadSecurity;

    #region 选中状态

    private bool _communityIsSelected;

    public bool CommunityIsSelected
    {
        get => _communityIsSelected;
        set
        {
            // Clearing the other tab runs its setter's false branch, which only restyles, so the
            // two setters never call each other in a loop.
            _communityIsSelected = value;

            if (value)
            {
                DrawLineIsSelected = false;
                CommunityTB.Foreground = Theme.Brushes[BrushKeys.C4];
                CommunityLine.Visibility = Visibility.Visible;
            }
            else
            {
                CommunityTB.Foreground = Theme.Brushes[BrushKeys.C2];
                CommunityLine.Visibility = Visibility.Collapsed;
            }
        }
    }

    private bool _drawlineIsSelected;

    public bool DrawLineIsSelected
    {
        get => _drawlineIsSelected;
        set
        {
            _drawlineIsSelected = value;

            if (value)
            {
                CommunityIsSelected = false;
                DrawlineTB.Foreground = Theme.Brushes[BrushKeys.C4];
                DrawlineLine.Visibility = Visibility.Visible;
            }
            else
            {
                DrawlineTB.Foreground = Theme.Brushes[BrushKeys.C2];
                DrawlineLine.Visibility = Visibility.Collapsed;
            }
        }
    }

    #endregion

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    public WebBrowserBorderCommunity()
    {
        InitializeComponent();
        WebBrowserBorder.Child = _communityWebBrowser;

        // DrawLineIsSelected is false on a new instance, so the community tab always starts
        // selected.
        if (!DrawLineIsSelected)
        {
            CommunityIsSelected = true;
        }

        IsVisibleChanged += WebBrowserBorderCommunity_IsVisibleChanged;
    }

    private void WebBrowserBorderCommunity_IsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        if (!IsVisible)
        {
            return;
        }

        NavigateToCommunityWeb(_security);
    }

    #endregion

    #region 事件

    private void CommunityTB_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // Clicking the tab that is already selected does nothing; otherwise the tab switches, the
        // page reloads for the stored security, and an action with code 1231 is sent.
        if (!CommunityIsSelected)
        {
            CommunityIsSelected = true;
            NavigateToCommunityWeb(_security);
            BratenorControl.SendActionInPage(1231, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "社区", "综合" });
        }
    }

    private void DrawlineTB_MouseUp(object sender, MouseButtonEventArgs e)
    {
        if (!DrawLineIsSelected)
        {
            DrawLineIsSelected = true;
            NavigateToCommunityWeb(_security);
            BratenorControl.SendActionInPage(1231, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "社区", "画线" });
        }
    }

    private void WeldalioIcon_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // 浏览器页面刷新
        if (CefWPFBrowser.UseHwnd)
        {
            if (_communityWebBrowser.CefWebBrowserHwnd is null)
            {
                return;
            }

            _communityWebBrowser.CefWebBrowserHwnd.ExecuteScriptAsync("ClientRefreshPageCallback()");
        }
        else
        {
            _communityWebBrowser.CefWebBrowser.ExecuteScriptAsync("ClientRefreshPageCallback()");
        }
    }

    #endregion

    /// <summary>
    /// 跳转至web页面
    /// </summary>
    public async void NavigateToCommunityWeb(Security security)
    {
        // Stored before the checks, so even an ignored call sets the security replayed when the
        // panel becomes visible.
        _security = security;
        if (Security.IsNullOrBad(security))
        {
            return;
        }

        if (!IsVisible)
        {
            return;
        }

        string webUrl;

        // Draw-line tab: the stock-comment template takes {0} market and {1} code, and the
        // market-specific logic below is skipped.
        if (DrawLineIsSelected)
        {
            var drawUrl = HttpManager.GetReplaceUrl(UrlType.StockComment);
            var market = security.Market.ToString();
            var code = security.Code.ToString();

            webUrl = string.Format(drawUrl, market, code);

            _communityWebBrowser.nagevite(webUrl);
            return;
        }

        webUrl = string.Empty;
        string commWeb = HttpManager.GetReplaceUrl(UrlType.Comments);

        #region 构造不同情况下的Url

        const string allVariety = "all";

        // Home futures other than the commodity index: {0} is the variety code, {1} its Chinese
        // name, {2} the market.
        if (security.Market.IsHomeFutures() && !security.Market.Equals(Markets.CommodityIndex))
        {
            // 境内期货
            var code = security.Code.ToString(); //IF77888
            var codeInfo = new Code_F(code);
            string? chineseName = codeInfo.GetVarietyChineseName();

            // Non-average markets take the variety code from MainContractClass; average markets
            // keep the leading letters, e.g. IF77888 gives IF, and a code with no letters has its
            // digits stripped instead.
            if (!security.Market.IsAvgFutures())
            {
                code = MainContractClass.Getinstance().GetQuoteVarietyCode(security.Code.ToString());
            }
            else
            {
                //平均值取其开头的字母部分
                var codeStr = Regex.Matches(code, "[a-zA-Z]+");
                if (codeStr.Count > 0)
                {
                    code = codeStr[0].Value;
                }
                else
                {
                    code = Regex.Replace(code, "[0-9]", "", RegexOptions.IgnoreCase);
                }
            }

            webUrl = string.Format(commWeb, code, chineseName, security.Market.ToString());
        }
        else if (security.Market.IsForeignExchange())
        {
            // 境外期货-特殊处理,加上外盘查询标识
            webUrl = string.Format(commWeb, "", "", "") + "&foreign=1";
        }
        else if (security.Market.IsOneOf(new[]
                 {
                     Markets.DLOption, Markets.SHOption, Markets.ZZOption,
                     Markets.ZZSOption, Markets.DLSOption, Markets.GZOption
                 }))
        {
            string tradeCode = string.Empty;
            string name = string.Empty;
            // With no code model, tradeCode and name stay empty, so no digit is found and the
            // variety falls back to all.
            var tempCodeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(security.Code.ToString());
            if (tempCodeModel != null)
            {
                name = tempCodeModel.Name;
                tradeCode = tempCodeModel.TradeCode;
            }

            Regex regex = new Regex(@"\d");
            // Match.Index is 0 when no digit is found, so tradeCodeIndex > 0 needs a digit after
            // at least one leading character; e.g. trade code m2409C3000 gives index 1 and variety
            // m.
            var tradeCodeIndex = regex.Match(tradeCode).Index;
            var nameIndex = regex.Match(name).Index;
            var normalizedOptionCode = allVariety;
            var normalizedOptionName = String.Empty;
            // The variety prefix is used only for serial-option markets or when the trade code
            // differs from the security code; otherwise the page gets all with no name.
            if (tradeCodeIndex > 0 && nameIndex >= 0 && (security.Market.IsSerialOption() || tradeCode != security.Code.ToString()))
            {
                normalizedOptionCode = new string(tradeCode.Take(tradeCodeIndex).ToArray());
                normalizedOptionName = new string(name.Take(nameIndex).ToArray());
            }
            else
            {
                normalizedOptionCode = allVariety;
            }

            webUrl = string.Format(commWeb, normalizedOptionCode, normalizedOptionName, security.Market.ToString());
        }
        // 拼装指数URL
        else
        {
            // Every other market, such as indices, gets all with a blank name and market.
            webUrl = string.Format(commWeb, allVariety, "", "");
        }

        #endregion

        _communityWebBrowser.nagevite(webUrl);
    }

    public void Dispose()
    {
        _communityWebBrowser.CefDisposed();
    }
}
