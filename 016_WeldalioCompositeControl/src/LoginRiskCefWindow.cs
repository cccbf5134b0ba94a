/*
 * Window hosting a CEF browser for the login risk check page. The constructor sizes and centres
 * the window, creates the browser, at once navigates to a risk URL built from the current token
 * and device fingerprint, and hooks Closed. The page title is mirrored into the window title. A
 * risk_verification call from the page sets DialogResult to true, which in WPF closes a window
 * shown with ShowDialog. Closing unhooks the title handler and disposes the browser.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Util;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Jalsavan.Sdk;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;

namespace Weldalio.CompositeControl;
/// <summary>
/// 登录风控认证
/// </summary>
public class LoginRiskCefWindow : WeldalioWindow
{
    #region Fields

    /// <summary>
    /// Same instance as _positionWebBrowser once MakeWinformBrowser succeeds; used to unhook
    /// TitleChanged on close.
    /// </summary>
    private CefWPFBrowser _browser = null!;
    private CefWPFBrowser? _positionWebBrowser;

    #endregion

    #region Constructors & Destructor

    public LoginRiskCefWindow(Window owerWindow) : base(false, false)
    {
        if (owerWindow != null)
        {
            Owner = owerWindow;
        }

        SetResourceReference(StyleProperty, typeof(WeldalioWindow));

        Width = 480;
        Height = 450;
        MinWidth = 480;
        MinHeight = 450;

        SetShowInTaskbar(true);

        WindowStartupLocation = WindowStartupLocation.CenterScreen;

        _positionWebBrowser = MakeWinformBrowser();

        Content = _positionWebBrowser;

        // Navigation runs inside the constructor, so the URL reflects the token state at the
        // moment the window is created.
        NavigateToWeb();

        Closed += OnWindowClosed;

        this.LimitWindowSize();
    }

    private void NavigateToWeb()
    {

        var message = CryptoUtil.Cryptography.UrlEncode(Weldalio.Sdk.NewProtocol.CurrentToken.Info.ErrorMessage);
        var deviceFingerprint = DeviceFingerprintManager.Instance.GetDeviceFingerprint();

        // A null fingerprint result substitutes empty values for both the fingerprint and pass
        // placeholders.
        var fingerprint = deviceFingerprint == null ? "" : deviceFingerprint.Fingerprint;
        var pass = deviceFingerprint == null ? "" : deviceFingerprint.Pass;

        var disposeid = NewProtocol.CurrentToken.Info.Disposeid;

        // Placeholders are filled in order: {0} pass, {1} fingerprint, {2} UKEY, {3} exe version,
        // {4} dispose id, {5} URL-encoded error message.
        var url = string.Format(HttpManager.GetReplaceUrl(UrlType.Risk), pass,
                                fingerprint, AuthCenter.UKEY, ApplicationHelper.GetExeVersion(), disposeid, message);
        LogHelper.Quote.LogDebug("LoginRisk url:" + HttpManager.GetReplaceUrl(UrlType.Risk));
        _positionWebBrowser!.nagevite(url);
    }

    private CefWPFBrowser? MakeWinformBrowser()
    {
        try
        {
            _browser = new CefWPFBrowser(
                DispatchType.WeldalioCef,
                DispatchType.Util,
                DispatchType.Quote,
                DispatchType.CefExternal,
                DispatchType.external,
                DispatchType.Passport
                )
            { Background = Brushes.White };

            // UseHwnd picks which of the two browser hosts is in use, so the title handler goes on
            // that one; OnWindowClosed makes the same choice to detach it.
            if (CefWPFBrowser.UseHwnd)
            {
                _browser.CefWebBrowserHwnd!.TitleChanged += WebBrowser_TitleChanged!;
            }
            else
            {
                _browser.CefWebBrowser!.TitleChanged += WebBrowser_TitleChanged!;
            }

            _browser.WebControlCallEvent += BrowserWebControlCallEvent;

            return _browser;
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError($"LoginRiskCefWindow.MakeWinformBrowser error：{ex}");
            return null;
        }
    }

    private void BrowserWebControlCallEvent(string type, object params1, object params2)
    {
        switch (type)
        {
            // Any other call type is ignored.
            case "risk_verification":
                DialogResult = true;
                break;
        }
    }

    private void WebBrowser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The update is queued on the window's Dispatcher; it is skipped when the title is empty
        // or the window is not loaded, and any error is only logged.
        Dispatcher.BeginInvoke(() =>
        {
            try
            {
                string title = e.NewValue.ToString()!;
                if (!string.IsNullOrEmpty(title) && IsLoaded)
                {
                    SetTitleContent(title);
                    Title = title;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("LoginRiskCefWindow Show WebCefWindowTitle Error :" + ex.ToString());
            }
        });
    }

    #endregion

    #region Event Handlers

    private void OnWindowClosed(object? sender, EventArgs e)
    {
        if (CefWPFBrowser.UseHwnd)
        {
            _browser.CefWebBrowserHwnd!.TitleChanged -= WebBrowser_TitleChanged!;
        }
        else
        {
            _browser.CefWebBrowser!.TitleChanged -= WebBrowser_TitleChanged!;
        }

        // The browser is disposed only after the title handler has been detached.
        _positionWebBrowser?.CefDisposed();
    }

    #endregion
}
