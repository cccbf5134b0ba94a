/*
 * Hosts strategy backtesting, strategy run and strategy detail web pages in CefSharp windows, and
 * tracks those windows. It also manages a hover mini trend chart popup and a futures/options
 * variety selector. StrategyBacktestingWindow builds each URL from a security, a code lookup and
 * the current theme, then navigates on the dispatcher at idle priority; closing the window
 * disposes its browser. StrategyRunWindowManager is a lazily created singleton that maps ids to
 * windows, limits how many are open and reuses the window for an id. Each window's Closing handler
 * removes its map entry. MiniTrendWindowPopupManager shares one Popup and chart widget across
 * callers, and uses short delays plus an IsShow flag so fast mouse movement neither flickers nor
 * closes the popup early.
 */
using CefSharp;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Jalsavan.Sdk;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;
using IndicatorCloudEnum = Weldalio.Sdk.IndicatorCloudEnum;

namespace Weldalio.CompositeControl
{
  //回测窗口，专供策略运行窗口使用
  public class StrategyBacktestingWindow : WeldalioWindow, INewThemeColorChangedInterface, IDisposable
  {
    /// <summary>
    /// Maps the desktop theme name to the theme value put into page URLs; a name not in the map
    /// leaves the page theme at "dark".
    /// </summary>
    private readonly Dictionary<string, string> PcTheme2htmlTheme = new()
    {
      { "ThemeClassic", "dark" },
      { "ThemeLight", "white" },
      { "ThemeDark", "dark" }
    };
    /// <summary>
    /// Null when CreateWinformBrowser failed; the Open methods check for that and then do nothing.
    /// </summary>
    private CefWPFBrowser _strategyBacktestingBrowser; // WPF CefSharp浏览器控件

    /// <summary>
    /// Lets Dispose run its cleanup once, even when the Closed handler and an explicit Dispose call
    /// both arrive.
    /// </summary>
    private bool _disposed = false; // 标志是否已释放资源

    //构造函数
    public StrategyBacktestingWindow(string titleName, double windowWidth, double widowHeight = 700)
      : base(false, false)
    {
      // Binding the style by resource reference makes the window pick up the new style when the
      // app changes skin.
      this.SetResourceReference(FrameworkElement.StyleProperty, typeof(WeldalioWindow)); // APP重新换肤时也需重新更新

      this.Width = windowWidth;
      // The minimum equals the requested size, so the user can enlarge the window but not shrink
      // it below its opening size.
      this.MinWidth = windowWidth;
      this.Height = widowHeight;
      this.MinHeight = widowHeight;

      this.SetShowInTaskbar(true);
      this.SetResourceReference(Window.TitleProperty, "Product.StrategyBacktesting");


      // A null or empty titleName falls back to the localized product title resource.
      if (string.IsNullOrEmpty(titleName))
      {
        this.SetTitleContent(System.Windows.Application.Current.Resources["Product.StrategyBacktesting"]);
      }
      else
      {
        this.SetTitleContent(titleName);
      }

      this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

      // If browser creation fails, Content becomes null and the window shows no page.
      _strategyBacktestingBrowser = CreateWinformBrowser();
      Content = _strategyBacktestingBrowser;

      // Closing the window calls Dispose, which releases the browser.
      this.Closed += OnWindowClosed; // 监听窗口关闭事件

      this.LimitWindowSize();//限制最大高度，让窗口不会覆盖面板

      this.HideMaxBtn(); // 不显示最大化按钮
    }


    //打开联合回测首页
    public void OpenHomePage(Security securityArg)
    {
      // Only China futures get a page; for another market, a bad security or a missing browser,
      // the call does nothing.
      if (Security.IsNullOrBad(securityArg))
      {
        return;
      }

      if (_strategyBacktestingBrowser == null)
      {
        return;
      }

      if (securityArg.Market.IsOnlyChinaFutures())
      {
        string codeStr = securityArg.Code.ToString();

        if (string.IsNullOrEmpty(codeStr))
        {
          return;
        }

        // The code lookup supplies the display name placed in the URL; an unknown code stops the
        // navigation.
        var codeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(codeStr);

        if (codeModel == null)
        {
          return;
        }

        // The market goes into the URL twice, once as its numeric id and once as text.
        string marketInt = securityArg.Market.OldIdOrNewMarket.ToString();
        string marketStr = securityArg.Market.ToString();

        // A failed theme lookup is logged and falls back to dark, so navigation still happens.
        string themeName = "dark";
        try
        {
          var curPcTheme = ResourcesManager.Current.ThemeName;  //获取PC主题名
          if (PcTheme2htmlTheme.ContainsKey(curPcTheme))     //如果PC主题名可以对上（目前仅对上了PC默认3主题，且无自定义情况），则获取HTML对应的主题名
          {
            themeName = PcTheme2htmlTheme[curPcTheme];
          }
        }
        catch (Exception ex)
        {
          APMLogger.AddQuoteExceptionAndLocal(ex, "OpenHomePage", "");
          //无法获取PC主题名，则设置为Html默认深色（这里先保证不出bug）
          themeName = "dark";
        }

        // Navigation is queued at ApplicationIdle, so it runs after pending layout and input work,
        // not inside this call.
        Dispatcher.InvokeAsync(() =>
        {
          string codeName = codeModel.Name;
          // Arguments go in by position: {0} code, {1} numeric market, {2} market text, {3} code
          // name, {4} theme; the template from HttpManager must use this order.
          var addressUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.BackTestingPageUrl), codeStr, marketInt, marketStr, codeName, themeName);

          if (string.IsNullOrEmpty(addressUrl))
          {
            return;
          }

          _strategyBacktestingBrowser.nagevite(addressUrl);
        }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
      }
    }

    //打开策略详情页
    public void OpenStrategyDetailPage(Security sec, string indicatorId, string indicatorVersion, string indicatorType, string from, string backId)
    {
      // Unlike OpenHomePage, this page is opened for any market.
      if (Security.IsNullOrBad(sec))
      {
        return;
      }

      if (_strategyBacktestingBrowser == null)
      {
        return;
      }

      string codeStr = sec.Code.ToString();

      if (string.IsNullOrEmpty(codeStr))
      {
        return;
      }

      var codeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(codeStr);

      if (codeModel == null)
      {
        return;
      }

      // Only the numeric market id is used here, not the market text.
      string marketNumIdStr = sec.Market.OldIdOrNewMarket.ToString();

      string themeName = "dark";
      try
      {
        var curPcTheme = ResourcesManager.Current.ThemeName;  //获取PC主题名
        if (PcTheme2htmlTheme.ContainsKey(curPcTheme))     //如果PC主题名可以对上（目前仅对上了PC默认3主题，且无自定义情况），则获取HTML对应的主题名
        {
          themeName = PcTheme2htmlTheme[curPcTheme];
        }
      }
      catch (Exception ex)
      {
        APMLogger.AddQuoteExceptionAndLocal(ex, "OpenStrategyDetailPage", "");
        //无法获取PC主题名，则设置为Html默认深色（这里先保证不出bug）
        themeName = "dark";
      }

      Dispatcher.InvokeAsync(() =>
      {
        string codeName = codeModel.Name;
        string addressUrl = null;
        // Strategy-type indicators need backId and use the WithBack template, which adds backId as
        // {8}; an empty backId opens nothing. Other types use the template without it. In both,
        // the order is code, name, numeric market, theme, indicator id, version, type, from, which
        // differs from the home page order.
        if (indicatorType == IndicatorCloudEnum.IndicatorTypeEnum.Strategy.GetDescription())// 策略详情页
        {
          //打开策略后面页面的。
          if (string.IsNullOrEmpty(backId))
          {
            return;
          }
          addressUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.StrategyDetailsPageUrlWithBack), codeStr, codeName, marketNumIdStr, themeName, indicatorId, indicatorVersion, indicatorType, from, backId);
        }
        else
        {
          //打开策略前面页面的。
          addressUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.StrategyDetailsPageUrl), codeStr, codeName, marketNumIdStr, themeName, indicatorId, indicatorVersion, indicatorType, from);
        }

        if (string.IsNullOrEmpty(addressUrl))
        {
          return;
        }
        _strategyBacktestingBrowser.nagevite(addressUrl);
      }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Navigates to a ready-made URL; an empty URL or a missing browser is ignored.
    /// </summary>
    public void OpenStrategyRunPage(string url)
    {
      if (string.IsNullOrEmpty(url))
      {
        return;
      }

      if (_strategyBacktestingBrowser == null)
      {
        return;
      }

      Dispatcher.InvokeAsync(() =>
      {
        _strategyBacktestingBrowser.nagevite(url);
      }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Returns the WPF ChromiumWebBrowser member; the Hwnd-based control used when
    /// CefWPFBrowser.UseHwnd is true is a separate member and is not returned here.
    /// </summary>
    public CefSharp.Wpf.ChromiumWebBrowser GetBrowser()
    {
      return _strategyBacktestingBrowser.CefWebBrowser;
    }

    private CefWPFBrowser CreateWinformBrowser()
    {
      try
      {
        // The browser is created with these six dispatch types; any exception is logged and yields
        // a null browser.
        var browser = new CefWPFBrowser(
          DispatchType.WeldalioCef,
          DispatchType.Util,
          DispatchType.Quote,
          DispatchType.CefExternal,
          DispatchType.external,
          DispatchType.Passport);

        return browser;
      }
      catch (Exception ex)
      {
        APMLogger.AddQuoteExceptionAndLocal(ex, "CreateWinformBrowser", "");
        return null;
      }
    }

    /// <summary>
    /// Gives the same result as PcTheme2htmlTheme for its three names: only ThemeLight yields
    /// "white", and every other name yields "dark".
    /// </summary>
    private static string GetCurrentWebTheme()
    {
      // 当前是深色主体[ThemeClassic]，白色[ThemeLight]，深色[ThemeDark]
      string theme = "dark";

      if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
      {
        theme = "white";
      }

      return theme;
    }

    public void HandleThemeColorChanged()
    {
      // The theme is read on the calling thread, and the script is then run on the application
      // dispatcher.
      string theme = GetCurrentWebTheme();

      Application.Current.Dispatcher.InvokeAsync(() =>
      {
        // The browser has two modes: with UseHwnd the Hwnd control holds the page, otherwise the
        // WPF control does. The call is skipped until the control in use reports
        // IsBrowserInitialized, because scripts cannot run before then.
        if (_strategyBacktestingBrowser == null || (!CefWPFBrowser.UseHwnd && (_strategyBacktestingBrowser.CefWebBrowser == null || !_strategyBacktestingBrowser.CefWebBrowser.IsBrowserInitialized)) || (CefWPFBrowser.UseHwnd && (_strategyBacktestingBrowser.CefWebBrowserHwnd == null || !_strategyBacktestingBrowser.CefWebBrowserHwnd.IsBrowserInitialized)))
        {
          return;
        }


        if (CefWPFBrowser.UseHwnd)
        {
          // Calls the page's global handleThemeColorChanged with the theme in single quotes, for
          // example handleThemeColorChanged('white').
          _strategyBacktestingBrowser?.CefWebBrowserHwnd?.ExecuteScriptAsync("handleThemeColorChanged('" + theme + "')");
        }
        else
        {
          _strategyBacktestingBrowser?.CefWebBrowser?.ExecuteScriptAsync("handleThemeColorChanged('" + theme + "')");
        }
      });
    }

    private void OnWindowClosed(object sender, EventArgs e)
    {
      Dispose();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Managed cleanup runs only when disposing is true; the finalizer path passes false and only
    /// marks the object as disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          // 释放托管资源
          _strategyBacktestingBrowser?.CefDisposed();

          // 解除事件订阅
          Closed -= OnWindowClosed;
        }

        _disposed = true;
      }
    }

    ~StrategyBacktestingWindow()
    {
      Dispose(false);
    }
  }

  //管理一个（多个）策略和策略回测窗口的弹出和管理
  //大小窗退出时，需关闭所有策略回测窗口
  public class StrategyRunWindowManager
  {
    /// <summary>
    /// The limit counts every map entry, including the shared detail window.
    /// </summary>
    private static readonly int _maxStrategyWindows = 5;  //最大可打开的策略数量
    /// <summary>
    /// Fixed key under which the shared strategy detail window is stored in the same map as the run
    /// windows.
    /// </summary>
    private static readonly string _strategyRunWindowId = "WELDALIO_WINDOW_STRATEGY_ID"; //策略信息详情页，公用一个窗口
    private static readonly object _lock = new object();

    private static StrategyRunWindowManager _instance;
    /// <summary>
    /// Keyed by the caller's id; an entry is removed when its window starts closing.
    /// </summary>
    private ConcurrentDictionary<string, StrategyBacktestingWindow> _strategyWindowMap = new ConcurrentDictionary<string, StrategyBacktestingWindow>();  //ConcurrentDictionary，线程安全

    //构造函数
    private StrategyRunWindowManager()
    {
    }

    //单例，步骤：判单，上锁
    public static StrategyRunWindowManager Instance
    {
      get
      {
        // Double-checked locking: the second null check inside the lock stops two threads that
        // both saw null from creating two instances.
        if (_instance == null)
        {
          lock (_lock) //上锁，保证线程安全，多个线程同时访问时，只有一个线程会成功访问数据。
          {
            if (_instance == null)
            {
              _instance = new StrategyRunWindowManager();
            }
          }
        }

        return _instance;
      }
    }

    //打开策略执行窗口
    //如果id对应的策略窗不存在，则创建一个
    /// <summary>
    /// 动态的打开策略详情窗口
    /// </summary>
    /// <param name="url">策略详情页的url</param>
    /// <param name="id">窗口的唯一标识符</param>
    /// <param name="titleName">窗口名称</param>
    /// <param name="width">窗口宽度，默认1120宽</param>
    /// <param name="height">窗口高度，默认700高</param>
    public void OpenStrategyRunWindow(string url, string id, string titleName, double width, double height)
    {
      try
      {
        // The cap applies only to new ids. With 5 windows open, reopening an existing id is still
        // allowed.
        if (_strategyWindowMap.Count >= _maxStrategyWindows && !_strategyWindowMap.ContainsKey(id)) //判断：最多5个窗口
        {
          TippBox.Show("", $"最多可同时执行{_maxStrategyWindows}条策略", System.Windows.Application.Current.MainWindow);
          return;
        }

        // 通过策略信息id，获取策略回测窗口
        if (!_strategyWindowMap.TryGetValue(id, out var run_window)) //如果旧的策略窗不存在，则创建一个
        {
          // Only negative sizes fall back to 1120 by 700, and zero is passed through; for example,
          // width -1 and height 500 give 1120 by 500.
          if (width < 0)
          {
            width = 1120;
          }
          if (height < 0)
          {
            height = 700;
          }
          run_window = new StrategyBacktestingWindow(titleName, width, height);
          // The Closing handler removes this id from the map, which frees the slot when the user
          // closes the window.
          run_window.Closing += StrategyBacktestingWindowClosing;

          // 策略回测窗口的Tag，存储策略信息id
          run_window.Tag = id;
          // 注册策略回测窗口到字典中
          _strategyWindowMap[id] = run_window;
        }
        //不管原窗口是否存在，重新load页面
        run_window.Owner = System.Windows.Application.Current.MainWindow;
        // The page load is queued on the dispatcher, so Show and Activate run before navigation
        // starts.
        run_window.OpenStrategyRunPage(url);
        run_window.Show();
        run_window.Activate();
      }
      catch (Exception ex)
      {
        APMLogger.AddQuoteExceptionAndLocal(ex, "StrategyRunWindowManager.OpenStrategyRunWindow: " + ex.Message, "");
      }
    }

    //关闭策略回测窗口，执行字典清理等
    private void StrategyBacktestingWindowClosing(object sender, CancelEventArgs e)
    {
      // The handler detaches itself, then removes the entry named by the window's Tag; a null or
      // empty Tag leaves the map as it is.
      if (sender is StrategyBacktestingWindow strategyWindow)
      {
        strategyWindow.Closing -= StrategyBacktestingWindowClosing;

        if (strategyWindow.Tag == null)
        {
          return;
        }

        // 从字典中移除策略回测窗口
        var strategyInfoIndex = strategyWindow.Tag as string;
        if (!string.IsNullOrEmpty(strategyInfoIndex)) //策略id不为空，
        {
          _strategyWindowMap.TryRemove(strategyInfoIndex, out var _); //则从字典移除
        }
      }
    }

    //通过id关闭指定的窗口
    public void CloseStrategyRunWindow(string id)
    {
      if (_strategyWindowMap.TryGetValue(id, out var run_window))
      {
        // Close raises Closing, whose handler already removes the entry, so this TryRemove
        // normally finds nothing.
        run_window.Close();
        _strategyWindowMap.TryRemove(id, out var _);
      }
    }

    public void OpenStrategyDetailPage(Security sec, string indicatorId, string indicatorVersion, string indicatorType, string from, Window parentWindow, string backId)
    {
      //策略详情页，公用一个窗口
      if (!_strategyWindowMap.TryGetValue(_strategyRunWindowId, out var detailWindow)) //如果旧的策略窗不存在，则创建一个
      {
        // The detail window skips the window limit. It opens 850 wide with the default height of
        // 700, and its empty title makes it use the product title resource.
        detailWindow = new StrategyBacktestingWindow(string.Empty, 850);
        detailWindow.Closing += StrategyBacktestingWindowClosing;
        // 策略回测窗口的Tag，存储策略信息id
        detailWindow.Tag = _strategyRunWindowId;

        // 注册策略回测窗口到字典中
        _strategyWindowMap[_strategyRunWindowId] = detailWindow;
      }
      //不管原窗口是否存在，重新load页面
      detailWindow.Owner = parentWindow;
      // Each call sets the owner to the given parent and loads the page again in the shared
      // window.
      detailWindow.OpenStrategyDetailPage(sec, indicatorId, indicatorVersion, indicatorType, from, backId);
      detailWindow.Show();
      detailWindow.Activate();
    }

    //获取策略详情窗口。用于策略详情页加载完成后，建立js的互调
    public StrategyBacktestingWindow GetStrategyDetailPageWindow()
    {
      // Returns null when no detail window is open, including after it has been closed.
      return _strategyWindowMap.TryGetValue(_strategyRunWindowId, out var detailWindow) ? detailWindow : null;
    }

    public void CloseStrategyDetailPageWindow()
    {
      CloseStrategyRunWindow(_strategyRunWindowId);
    }
  }

  //光标移到量线区域的迷你趋势弹窗的管理
  //（现使用场景：大小窗的期货合约区、大小窗的量线区）
  public class MiniTrendWindowPopupManager
  {
    public enum PopupStyle
    {
      /// <summary>
      /// The initial cached style; because it differs from every real style, the first call to
      /// AdjustPopupStyle always applies a size and placement.
      /// </summary>
      Undefined = 0,
      SecurityGrid,
      SmallIndexControl,
      IndexControl
    }

    static object lockObj = new object();

    private PopupStyle _popupStyle = PopupStyle.Undefined;
    /// <summary>
    /// One Popup is reused for every caller; only its target, rectangle, size and placement change.
    /// </summary>
    private Popup _miniTrendPop = new Popup();  //期货合约区的迷你趋势
    /// <summary>
    /// Holds the latest intent: true after a show request or when the mouse enters the popup, false
    /// after a close request. The delayed show and close check it after they wait.
    /// </summary>
    private bool IsShow;
    private Weldalio.Sdk.ModuleModel.Widget _miniTrendChartGroup = null; //迷你趋势的组件
    private static MiniTrendWindowPopupManager _instance;
    /// <summary>
    /// Security of the newest show request; an older pending show compares against it and gives up
    /// if a newer request replaced it.
    /// </summary>
    private Security curSecurity = Security.BadSecurity;

    //构造函数
    private MiniTrendWindowPopupManager()
    {
      _miniTrendPop.AllowsTransparency = true;
      // 移除延时，改为同步操作。否则延时间会导致光标快速移动过程中，无法触发popup.
      InitPopup();
    }

    //单例， 步骤：判断、上锁
    public static MiniTrendWindowPopupManager Instance
    {
      get
      {
        if (_instance == null)
        {
          lock (lockObj) //上锁，保证线程安全，当一个实例在运行时，如果有另外一个实例需要运行，会阻塞另一个运行。
          {
            // Creates the instance only if it is still null inside the lock.
            _instance ??= new MiniTrendWindowPopupManager();
          }
        }
        return _instance;
      }
    }

    private void AdjustPopupStyle(PopupStyle popupStyle)
    {
      // Repeated calls with the same style skip the resize, and nothing is applied while the chart
      // widget is null.
      if (_popupStyle == popupStyle || _miniTrendChartGroup == null)
      {
        return;
      }

      // Opacity is reset to 1 on each style change, so the small-window opacity doesn't carry over
      // to other styles.
      _miniTrendPop.Child.Opacity = 1;
      (_miniTrendChartGroup as IRefactoryChartGroup)?.OuterSetIndicatorPanelVisible(false, false);

      switch (popupStyle)
      {
        case PopupStyle.SecurityGrid:
          _miniTrendPop.Width = 400;
          _miniTrendPop.Height = 300;
          _miniTrendPop.Placement = PlacementMode.Right;
          break;

        case PopupStyle.SmallIndexControl:
          _miniTrendPop.Width = 560;
          _miniTrendPop.Height = 390;
          // The small-window style takes its opacity from the small window config; a value that
          // doesn't parse as a double leaves opacity at 1.
          if (double.TryParse(Weldalio.Sdk.FuturePro.SmallWindowConfig.Instance.GetValue(Weldalio.Sdk.FuturePro.ConfigureKeys.Opacity), out var opacity))
          {
            _miniTrendPop.Child.Opacity = opacity;
          }
          _miniTrendPop.Placement = PlacementMode.Bottom;
          break;

        case PopupStyle.IndexControl:
          _miniTrendPop.Width = 560;
          _miniTrendPop.Height = 390;
          _miniTrendPop.Placement = PlacementMode.Top;
          break;

        default:
          // Undefined or any unknown value throws before _popupStyle is updated; ShowPopUpWindow
          // catches and logs the exception.
          throw new InvalidOperationException();
      }

      var chartGroupTmp = _miniTrendChartGroup as IChartGroupForMultiChart;
      if (chartGroupTmp != null)
      {
        chartGroupTmp.SetTitleEmptyWidth(10, true);
        chartGroupTmp.ShowSimpleTrendTitle = true;
      }

      // The style is recorded only after every setting has been applied, so a throw leaves the
      // cache unchanged.
      _popupStyle = popupStyle;
    }

    //显示
    public async void ShowPopUpWindow(Security security, FrameworkElement placementTarget, PopupStyle popupStyle, System.Windows.Rect? rect = null)
    {
      try
      {
        IsShow = true;//设置显示状态为true,要不然在移动时若是前后关闭或者打开打开操作，
                      //显示出来的位置可能不正确，延迟时鼠标经过就取消显示，鼠标不经过就恢复原状，这样做可以避免这种问题
        curSecurity = security;
        // Example: hovering A and then B within 200 ms sets curSecurity to B, so A's call sees a
        // mismatch and returns, and only B's call opens the popup.
        await Task.Delay(200); // 延时显示, 先隐藏，要不然下一个显示出来会闪一下

        // 关闭状态需确保：悬停时间内有节点可显示（节点不变，说明移动光标快或正离开中）
        if (placementTarget == null || !curSecurity.Equals(security) || !this.IsShow || _miniTrendChartGroup == null)
        {
          return;
        }

        if (_miniTrendChartGroup is ISecuritySettable settable)//类型测试并转换
        {
          settable.Security = security;
        }

        _miniTrendPop.PlacementTarget = placementTarget;
        if (rect != null)
        {
          // The rectangle, when given, is relative to placementTarget; otherwise an empty
          // rectangle places the popup against the whole target.
          _miniTrendPop.PlacementRectangle = rect.Value;
        }
        else
        {
          _miniTrendPop.PlacementRectangle = System.Windows.Rect.Empty;
        }

        AdjustPopupStyle(popupStyle);
        // The popup is closed just before the final IsOpen = true, so an already open popup is
        // reopened and placed at the new target.
        this._miniTrendPop.IsOpen = false;
      }
      catch (Exception ex)
      {
        APMLogger.AddQuoteExceptionAndLocal(ex, "SmallWindowPopupManager.ShowPopUpWindow", "");
      }

      // Reached after the normal path or after a logged exception; the early return inside the try
      // skips it.
      _miniTrendPop.IsOpen = true;
    }

    //关闭
    public async void ClosePopup()
    {
      try
      {
        this.IsShow = false;
        // Example: leaving a row and entering the popup within 300 ms sets IsShow back to true
        // through OnPopUpMouseEnter, so this close is skipped.
        await Task.Delay(300);  //延时0.3秒

        // 显示状态需确保：延时内有关闭popup的指令
        if (!this.IsPopupOpened() || this.IsShow)
        {
          return;
        }
      }
      catch (Exception ex)
      {
        APMLogger.AddQuoteExceptionAndLocal(ex, "SmallWindowPopupManager.ClosePopup", "");
      }

      _miniTrendPop.IsOpen = false;
    }

    //初始化PopUp
    private void InitPopup()
    {
      //构造一个迷你趋势图（但不显示，光标移上去了以后才显示）
      this._miniTrendChartGroup =
        Weldalio.Sdk.ModuleModel.ModuleHost.CreateObject(Weldalio.Sdk.ModuleModel.WidgetKeys.RefactoryChartGroup, null) is IChartGroupAgent agent
        ? agent.MakeChartGroup(ChartFamily.TrendGroup) as Weldalio.Sdk.ModuleModel.Widget
        : null;

      // A failed module creation, or a chart group that isn't a Widget, throws here; because this
      // runs from the constructor, the Instance getter throws too and _instance stays null.
      if (this._miniTrendChartGroup == null)
      {
        throw new InvalidCastException();
      }

      this._miniTrendChartGroup.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;

      //关闭：标题内右侧按钮、指标按钮
      if (this._miniTrendChartGroup is IRefactoryChartGroup refactoryChartGroup)
      {
        refactoryChartGroup.IsShowMainChartBtn = false; //不显示主图切换按钮：K线、分时、趋势
        refactoryChartGroup.IsShowIndicatorListBtn = false; //左侧添加指标按钮
        refactoryChartGroup.IsShowIndicatorSetBtn = false;  //左侧指标设置按钮

        // AllIndicatorKeys lists the sub-chart indicators the group offers; OpenedIndicatorKeys,
        // set after InitializeLayout, picks volume and average as the ones shown at first.
        refactoryChartGroup.AllIndicatorKeys = new HashSet<string>() //添加副图指标
                {
                    Weldalio.Sdk.IndicatorIds.TrendVolumeIndicatorId,
                    Weldalio.Sdk.IndicatorIds.TrendFutureQZXVolumeIndicatorId,
                    Weldalio.Sdk.IndicatorIds.TrendMacdIndicatorId,
                    Weldalio.Sdk.IndicatorIds.TrendKdjIndicatorId,
                    Weldalio.Sdk.IndicatorIds.TrendRsiIndicatorId,
                    Weldalio.Sdk.IndicatorIds.TrendAverageIndicatorId,
                };
        refactoryChartGroup.is_have_cross_line = true; //出十字中心线
        refactoryChartGroup.InitializeLayout();
        refactoryChartGroup.OpenedIndicatorKeys = new HashSet<string>()
                {
                    Weldalio.Sdk.IndicatorIds.TrendVolumeIndicatorId,
                    Weldalio.Sdk.IndicatorIds.TrendAverageIndicatorId
                };
      }

      //组件中的图组件
      if (this._miniTrendChartGroup is ITrendChartGroupSettable trendChartGroup)
      {
        trendChartGroup.IsSupportMultipleTrend = false; //趋势窗：趋势窗单标的展示
      }

      if (this._miniTrendChartGroup is IChartRegisterable chartRegister)
      {
        List<ComponentType> tmpShowComponentType = new List<ComponentType>();
        List<IChartFunction> functions = new List<IChartFunction>();

        var componentAgent = Weldalio.Sdk.ModuleModel.ModuleHost.CreateObject(Weldalio.Sdk.ModuleModel.WidgetKeys.RefactoryComponent, null) as IComponentAgent;
        //（期已有）：量柱、买卖量柱、主力买、主力卖、净主力买入、净主力卖出、MACD、KDJ、RSI、十字光标
        componentAgent?.InitFunctionByComponentType(ChartFamily.TrendGroup, tmpShowComponentType, ref functions, false, false);
        // If the component agent can't be created, both calls are skipped and the chart keeps its
        // default functions.
        componentAgent?.RegisterFunctionByComponentType(chartRegister, functions); //更新图组件
      }

      this._miniTrendChartGroup.BorderThickness = new Thickness(1);
      this._miniTrendChartGroup.SetBorderBrushKey(BrushKeys.Blue4);
      this._miniTrendPop.Width = 400;
      this._miniTrendPop.Height = 300;
      this._miniTrendPop.Child = this._miniTrendChartGroup;
      // StaysOpen keeps the popup open when the user clicks elsewhere; it closes only through
      // ClosePopup or the reopen in ShowPopUpWindow.
      this._miniTrendPop.StaysOpen = true;
      this._miniTrendPop.Placement = PlacementMode.Top;

      this._miniTrendPop.MouseEnter += OnPopUpMouseEnter;
      this._miniTrendPop.MouseLeave += OnPopUpMouseLeave;
    }

    //光标离开缩略图
    private void OnPopUpMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      // Leaving the popup starts the same delayed close as leaving the hover source, so moving
      // back within 300 ms keeps it open.
      this.ClosePopup();
    }

    //光标进入缩略图
    private void OnPopUpMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {//表示显示
      this.IsShow = true;//设置显示状态为true,要不然在移动时若是前后关闭或者打开打开操作，
                         //显示出来的位置可能不正确，延迟时鼠标经过就取消显示，鼠标不经过就恢复原状，这样做可以避免这种问题
    }

    //是否打开
    public bool IsPopupOpened()
    {
      if (this._miniTrendPop != null && this._miniTrendPop.IsOpen)
      {
        return true;
      }
      return false;
    }
  }


  //多品种选择组件
  //之前顶部控制条中的《交易设置》，都是采用这种各业务方自己封装的组件形式
  public class MultiVarietySelectingWidget : System.Windows.Controls.Border
  {
    private System.Windows.Controls.TabItem _itemFutures;
    private System.Windows.Controls.TabItem _itemOption;
    private Contorls.SecuritySelectorCtl _varietyWidget;

    public Security SelectedSecurity
    {
      get
      {
        return _varietyWidget.SelectedSecurity;
      }
    }

    public MultiVarietySelectingWidget()
    {
      var tabControl = new WeldalioTabControl();

      tabControl.SetBackgroundKey(BrushKeys.F2);//设置背景色
      tabControl.SelectionChanged += TabControl_SelectionChanged;

      _itemFutures = new System.Windows.Controls.TabItem() { Header = "期货", Width = 60, Height = 30 };
      _itemOption = new System.Windows.Controls.TabItem() { Header = "期权", Width = 60, Height = 30 };

      tabControl.Items.Add(_itemFutures);
      tabControl.Items.Add(_itemOption);

      // One selector instance is shared by both tabs; OnProductClassChecked reloads its data for
      // the chosen product class.
      _varietyWidget = new Contorls.SecuritySelectorCtl(Contorls.SecuritySelectorType.TradeSecurity, Flight.Base.ProductClass.Futures, true);
      Child = tabControl;
    }

    private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      //note：忽略子控件触发的SelectionChanged事件
      if (e.OriginalSource != sender)
      {
        return;
      }

      //处理TabItem选中事件
      if (_itemFutures.IsSelected)
      {
        // The other tab's Content is cleared first to detach the shared selector, because a WPF
        // element can have only one logical parent.
        _itemOption.Content = null;
        _itemFutures.Content = _varietyWidget;
        OnProductClassChecked(Flight.Base.ProductClass.Futures);
      }
      else if (_itemOption.IsSelected)
      {
        _itemFutures.Content = null;
        _itemOption.Content = _varietyWidget;
        OnProductClassChecked(Flight.Base.ProductClass.Option);
      }
    }

    //更新品种类型
    private void OnProductClassChecked(Flight.Base.ProductClass productClass)
    {
      _varietyWidget.UpdateSourceData(productClass);
    }
  }
}
