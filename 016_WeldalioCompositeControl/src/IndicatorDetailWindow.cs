/*
 * Hosts a Cef browser window that shows an indicator detail page and keeps that page's color theme
 * in step with the application theme. The constructor sizes the window and creates the browser,
 * which stays null if creation threw. OpenDetailPage builds a URL from the id, the mapped theme
 * name and the type, then navigates once the dispatcher is idle. HandleThemeColorChanged pushes
 * later theme changes into the loaded page by script, and closing the window disposes it, which
 * releases the browser.
 */
using CefSharp;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;


namespace Weldalio.CompositeControl;

public class IndicatorDetailWindow : WeldalioWindow, INewThemeColorChangedInterface, IDisposable
{
    private static readonly int _indexPageHeight = 700;

    /// <summary>
    /// Maps application theme names to the page's theme names; a name that is not listed falls back
    /// to dark in OpenDetailPage.
    /// </summary>
    private readonly Dictionary<string, string> PcThemeToBasisThemeName = new()
    { { "ThemeClassic", "dark" },
    { "ThemeLight", "white" },
    { "ThemeDark", "dark" }};

    private CefWPFBrowser _indicatorDetailBrowser;

    public IndicatorDetailWindow() : base(false, false)
    {
        this.SetResourceReference(StyleProperty, typeof(WeldalioWindow));
        Width = 750;
        MinWidth = 750;
        Height = _indexPageHeight;
        MinHeight = _indexPageHeight;
        SetShowInTaskbar(true);
        SetTitleContent("指标详情页");

        WindowStartupLocation = WindowStartupLocation.CenterScreen;

        _indicatorDetailBrowser = GetWinformBrowser();
        Content = _indicatorDetailBrowser;

        Closed += OnWindowClosed;
        this.LimitWindowSize();
        HideMaxBtn();
    }

    /// <summary>
    /// Returns without doing anything for an empty id or when the browser could not be created.
    /// </summary>
    public void OpenDetailPage(string indicatorId, string type)
    {
        if (string.IsNullOrEmpty(indicatorId))
            return;

        if (_indicatorDetailBrowser == null)
        {
            return;
        }
        // Default used when the current theme has no mapping or when reading it throws.
        string themeName = "dark";
        try
        {
            string _pcTheme = ResourcesManager.Current.ThemeName;
            if (PcThemeToBasisThemeName.ContainsKey(_pcTheme))
            {
                themeName = PcThemeToBasisThemeName[_pcTheme];
            }
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError(ex.ToString());
            themeName = "dark";

        }



        // Navigation is deferred to ApplicationIdle priority. The format arguments fill the URL
        // template in the order id, theme, type, and an empty result skips navigation.
        Dispatcher.InvokeAsync((() =>
        {
            var indicatorDetailUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.IndicatorDetail), indicatorId, themeName, type);

            if (string.IsNullOrEmpty(indicatorDetailUrl))
            {
                return;
            }
            _indicatorDetailBrowser.nagevite(indicatorDetailUrl);

        }), DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Exceptions from browser creation are logged and turned into null, which OpenDetailPage and
    /// HandleThemeColorChanged both check for.
    /// </summary>
    private CefWPFBrowser GetWinformBrowser()
    {
        try
        {
            var dispatchTypes = new[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.Quote, DispatchType.CefExternal, DispatchType.external, DispatchType.Passport };
            return new CefWPFBrowser(dispatchTypes);
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError($"初始化 CefWinformBrowser 错误：{ex}");
            return null;
        }
    }

    /// <summary>
    /// Only ThemeLight maps to white; every other theme name, including ThemeClassic, yields dark,
    /// which agrees with the dictionary above.
    /// </summary>
    private static string GetCurrentWebTheme()
    {
        var theme = "dark";
        if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
            theme = "white";

        return theme;
    }

    public void HandleThemeColorChanged()
    {
        var theme = GetCurrentWebTheme();
        // The script runs only once the underlying browser reports it is initialized; otherwise
        // this theme change is dropped.
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            if (_indicatorDetailBrowser == null
                || _indicatorDetailBrowser.CefWebBrowser == null
                || !_indicatorDetailBrowser.CefWebBrowser.IsBrowserInitialized)
            {
                return;
            }

            var cef = _indicatorDetailBrowser;
            if (cef == null)
                return;

            cef.CefWebBrowser.ExecuteScriptAsync($"handleThemeColorChanged('{theme}')");
        });
    }

    private void OnWindowClosed(object sender, EventArgs e)
    {
        Dispose();
    }

    #region IDisposable Support

    /// <summary>
    /// Makes repeated Dispose calls no-ops, so the browser is released at most once whether Dispose
    /// comes from closing or from an explicit call.
    /// </summary>
    private bool _disposed;

    public new void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the disposing path touches the browser and unhooks Closed; the finalizer path just
    /// marks the object as disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _indicatorDetailBrowser?.CefDisposed();
                Closed -= OnWindowClosed;
            }

            _disposed = true;
        }
    }

    ~IndicatorDetailWindow()
    {
        Dispose(false);
    }

    #endregion
}
