/*
 * Tells whether keyboard focus in a CefSharp page is on an editable element by running a small
 * script in the main frame and reading its boolean result; any failure counts as not editable.
 */
using CefSharp;
using CefSharp.Wpf;
using System;
using System.Windows;

namespace Weldalio.CompositeControl.WebIntegration
{
  public static class CefBrowserHelper
  {
    /// <summary>
    /// The script returns true when the focused element is an input, textarea or iframe, or has
    /// contenteditable set to "true".
    /// </summary>
    private static readonly string _checkIsEditableElement = "(() => { " +
                                                               "var activeNamesSet = new Set(); " +
                                                               "activeNamesSet.add('input'); " +
                                                               "activeNamesSet.add('textarea'); " +
                                                               "activeNamesSet.add('iframe'); " +
                                                               "var isNameContains = activeNamesSet.has(document.activeElement.localName); " +
                                                               "var isContentEditable = document.activeElement.getAttribute('contenteditable') == 'true'; " +
                                                               "return isNameContains || isContentEditable; " +
                                                               "})();";

    private static readonly TimeSpan Interval = new TimeSpan(0, 0, 0, 0, 100);

    public static bool IsWebActiveControl(IBrowser browser)
    {
      try
      {
        // Reading Result blocks the calling thread until the evaluation finishes, and the 100 ms
        // timeout bounds the wait.
        var ret = browser.MainFrame.EvaluateScriptAsync(_checkIsEditableElement, "about:blank", 1, Interval);
        if (ret.IsCanceled)
        {
          return false;
        }

        if (ret != null && ret.Result != null && ret.Result.Result != null && ret.Result.Result.ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
        return false;
      }
      catch (Exception)
      {
        return false;
      }
    }

    public static bool IsWebBrowserActivate(IInputElement input)
    {
      // Input elements other than a CefSharp WPF ChromiumWebBrowser return false without running
      // any script.
      return input is ChromiumWebBrowser browser && IsWebActiveControl(browser.GetBrowser());
    }
  }
}
