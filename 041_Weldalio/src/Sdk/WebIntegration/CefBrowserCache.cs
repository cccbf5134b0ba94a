/*
 * Keeps a pool of idle CefWinformBrowser instances so SDK callers can reuse an already initialized
 * browser instead of building a new one. Browsers enter the pool in two ways: preloading, which
 * hosts each one briefly in a hidden zero-size window so it initializes, and RecycleBrowser, which
 * clears its dispatches, detaches it and blanks it. GetCefBrowser takes a pooled browser when one
 * exists and registers the requested dispatches, or constructs a fresh one. Pooled browsers are
 * kept out of CefManger.list_CefWinformBrowser and are added back when handed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.ModuleModel.PrisalinPrimary;
using Weldalio.UI;

namespace Weldalio.Sdk.WebIntegration {
  /// <summary>
  /// Cef缓存类
  /// Cef本身有效率和系统架构的问题，需要缓存机制
  /// </summary>
  public static class CefBrowserCache {
    /// <summary>
    /// sdk只能访问此方法获取cef
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static CefWinformBrowser GetCefBrowser(params DispatchType[] list) {
      // A null result means the pool is empty, so a new browser is built with the requested
      // dispatches.
      var browser = GetBrowserCache();
      if(browser == null) {
        return new CefWinformBrowser(list);
      } else {
        // Dispatches are registered again here because recycling removed them.
        browser.RegisterDispatch(list.ToList(), true);//注册相关的dispatch                  
        return browser;
      }
    }

    /// <summary>
    /// 取缓存的为分配的cef
    /// </summary>
    /// <returns></returns>
    private static CefWinformBrowser GetBrowserCache() {
      if(browserCacheList.Count == 0) {
        return null;//未缓存的数据返回空
      }
      // The oldest entry is handed out first.
      var cef = browserCacheList[0];
      browserCacheList.RemoveAt(0);//移除数据
      // The browser was removed from the manager's list when it was pooled, so it is tracked there
      // again once in use.
      CefManger.list_CefWinformBrowser.Add(cef);
      return cef;
    }

    /// <summary>
    /// 回收cef缓存
    /// </summary>
    /// <param name="browser"></param>
    public static bool RecycleBrowser(CefWinformBrowser browser) {
      // Returns false when the pool already holds nMaxCacheCount browsers, so the caller keeps the
      // browser. For example, with 8 pooled on an 8-processor machine, the call does nothing.
      if(browser == null || browserCacheList.Count >= nMaxCacheCount) {
        return false;
      }
      browser.UnRegisterDispatch();//清除dispatch
      if(browser.Parent is System.Windows.Controls.Panel parent) {
        parent.Children.Remove(browser);//从容器中删除
      }
      // Blanking the page means a later user of this browser does not see the previous content.
      browser.Navigate("about:blank");
      CefManger.list_CefWinformBrowser.Remove(browser);
      browserCacheList.Add(browser);//加入回收缓存
      return true;
    }

    /// <summary>
    /// 预加载cef缓存
    /// </summary>
    public static void PreLoadBrowserCache() {
      for(int i = 0; i < nMaxCacheCount; i++) {
        // The background is black unless the last theme was ThemeLight.
        var browser = new CefWinformBrowser(Theme.LastThemeName == "ThemeLight" ? null : Brushes.Black, DispatchType.WeldalioCef, DispatchType.Quote, DispatchType.Util, DispatchType.CefExternal);
        browser.Url = "about:blank";
        //必须先从主窗体移除，否在它所在的窗体关闭时，它所属窗体也会关闭
        CefManger.list_CefWinformBrowser.Remove(browser);
        browserCacheList.Add(browser);//加入回收缓存
        //必须放到窗体中才会初始化(browser的GetMainFrame及等对象初始化才会非空，否则会报null指针异常)
        //窗体关闭，需要取消对动态缓存对象的占用
        var window = new Window() { Content = browser, ShowInTaskbar = false, WindowStyle = WindowStyle.None, Width = 0, Height = 0 };
        window.Show();
        // Content is cleared before Close so the browser is detached from the window before it
        // closes.
        window.Content = null;
        window.Close();
      }
    }

    /// <summary>
    /// 监控CEF初始化完成
    /// </summary>
    /// <param name="task"></param>
    /// <param name="primaryStartup"></param>
    /// <param name="primaryDispatcher"></param>
    /// <returns></returns>
    internal static async Task ObservePrimaryCefInitializationAsync(Task task, PrimaryModeRuntime primaryStartup, Dispatcher primaryDispatcher) {
      if(primaryStartup == null) {
        return;
      }

      // Any exception ends the observation without further action.
      try {
        await task.ConfigureAwait(false);
        if(task.IsFaulted || task.IsCanceled || primaryStartup.Lifetime.IsCancellationRequested) {
          return;
        }

        // Cookies are set once the CEF startup task has finished and before the login wait.
        CookieManager.SetCefCookie();
        try {
          await primaryStartup.WaitForLoginRenderedAsync().ConfigureAwait(false);
        } catch(PrimaryStartupException) {
          return;
        }

        if(primaryStartup.Lifetime.IsCancellationRequested) {
          return;
        }

        // Falls back to the application dispatcher when none was passed in.
        primaryDispatcher ??= Application.Current?.Dispatcher;
        if(primaryDispatcher == null) {
          return;
        }

        await PreLoadPrimaryBrowserCacheAsync(primaryDispatcher, primaryStartup).ConfigureAwait(false);
      } catch(Exception) {
      }
    }

    private static async Task PreLoadPrimaryBrowserCacheAsync(Dispatcher dispatcher, PrimaryModeRuntime primaryStartup) {
      // Adds two browsers and stops early on cancellation or when a preload reports false.
      for(var i = 0; i < 2; ++i) {
        if(primaryStartup.Lifetime.IsCancellationRequested) {
          return;
        }

        if(!await PreLoadOnePrimaryBrowserAsync(dispatcher, primaryStartup).ConfigureAwait(false)) {
          return;
        }
      }
    }

    private static async Task<bool> PreLoadOnePrimaryBrowserAsync(Dispatcher dispatcher, PrimaryModeRuntime primaryStartup) {
      // Continuations run asynchronously, so the awaiting code does not resume inline inside the
      // dispatcher callback.
      var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
      await dispatcher.InvokeAsync(() => {
        try {
          if(primaryStartup.Lifetime.IsCancellationRequested) {
            completion.TrySetResult(false);
            return;
          }

          // Unlike PreLoadBrowserCache, these browsers also register EscReceipt.
          var browser = new CefWinformBrowser(Theme.LastThemeName == "ThemeLight" ? null : Brushes.Black,
              DispatchType.WeldalioCef, DispatchType.Quote, DispatchType.Util, DispatchType.CefExternal, DispatchType.EscReceipt) {
            Url = "about:blank",
          };

          CefManger.list_CefWinformBrowser.Remove(browser);
          browserCacheList.Add(browser);

          var window = new Window() { Content = browser, ShowInTaskbar = false, WindowStyle = WindowStyle.None, Width = 0, Height = 0 };
          window.Show();
          window.Content = null;
          window.Close();
          // Even if cancelled at this point, the browser has already been pooled. Only the loop
          // stops.
          if(primaryStartup.Lifetime.IsCancellationRequested) {
            completion.TrySetResult(false);
            return;
          }

          completion.TrySetResult(true);
        } catch(Exception) {
          completion.TrySetResult(false);
        }
      }, DispatcherPriority.ContextIdle).Task.ConfigureAwait(false);

      return await completion.Task.ConfigureAwait(false);
    }

    /// <summary>
    /// One pooled browser per logical processor, e.g. at most 8 on an 8-processor machine.
    /// </summary>
    private static int nMaxCacheCount = System.Environment.ProcessorCount;   //最大缓存数量
    private static List<CefWinformBrowser> browserCacheList = new List<CefWinformBrowser>();  //缓存的cef列表
  }
}
