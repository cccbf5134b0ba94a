/*
 * Shows a web page for one security in a CEF browser, and only navigates while the control is
 * visible. NavigateToBasisWeb stores the security first, so a call made while hidden is replayed
 * from IsVisibleChanged once the control is shown. The URL is built from the security code and a
 * page theme mapped from the current app theme.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Util;
using Weldalio.UI;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;

namespace Weldalio.CompositeControl;

/// <summary>
/// 基本面
/// </summary>
public class BasisCefBrowser : CefWPFBrowser
{
    /// <summary>
    /// Last security passed to NavigateToBasisWeb; it starts as BadSecurity, so showing the control
    /// before any call navigates nowhere.
    /// </summary>
    Security _security = Security.BadSecurity;

    public BasisCefBrowser() : base(DispatchType.WeldalioCef,
        DispatchType.Util,
        DispatchType.Quote,
        DispatchType.CefExternal,
        DispatchType.external,
        DispatchType.Passport)
    {
        IsVisibleChanged += BasisCefBrowser_IsVisibleChanged;
    }

    private void BasisCefBrowser_IsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        if (!IsVisible)
        {
            return;
        }

        NavigateToBasisWeb(_security);
    }

    public void NavigateToBasisWeb(Security security)
    {
        _security = security;
        if (Security.IsNullOrBad(security))
        {
            return;
        }

        if (!IsVisible)
        {
            return;
        }

        string code = security.Code.ToString();
        string theme = "grey";
        try
        {
            string weldalioLightTheme = ResourcesManager.Current.ThemeName;
            // Unmapped theme names, and any exception while reading the theme, leave the page
            // theme at grey.
            if (PcThemeToBasisThemeName.ContainsKey(weldalioLightTheme))
            {
                theme = PcThemeToBasisThemeName[weldalioLightTheme];
            }
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "IndexFutureSubPage.NavigateToWeb", "");
            theme = "grey";
        }

        var url = string.Format(HttpManager.GetReplaceUrl(UrlType.BaseBasisUrl), code, theme);

        // A result that is not an absolute URL is dropped without navigating.
        if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
        {
            return;
        }

        nagevite(url);
    }

    private static readonly Dictionary<string, string> PcThemeToBasisThemeName = new()
    {
        ["ThemeClassic"] = "classical",
        ["ThemeLight"] = "white",
        ["ThemeDark"] = "grey"
    };
}
