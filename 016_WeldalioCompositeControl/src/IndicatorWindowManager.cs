/*
 * Opens and closes one shared, modal indicator-management window whose content is a single reused
 * editor. Both show methods follow the same path: create the window once, load and adjust the
 * saved window config, work out which candle indicator ids the page uses, hand all of it to the
 * editor, restore the window state, then block in ShowDialog. Closing is intercepted: the handler
 * first cancels, waits for the editor to confirm that dragged indicators are saved, writes the
 * page's indicator set and editor settings, then detaches the handlers and closes the window later
 * through the dispatcher. The window and editor are static and the page name is shared state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Jalsavan.Sdk;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;


namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Singleton with a private constructor. Only the window reference is cleared on close, so the
    /// editor instance and its event subscriptions outlive each window.
    /// </summary>
    public class IndicatorWindowManager
    {
        /// <summary>
        /// 加锁
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Created lazily by Instance using a null check, a lock, then a second null check, so
        /// callers that race on first access get the same object.
        /// </summary>
        private static IndicatorWindowManager _manager = null;
        /// <summary>
        /// 指标管理窗口
        /// </summary>
        private static WeldalioWindow _indicatorManageWindow = null;
        /// <summary>
        /// Built on the first show with that call's Security. Later shows reuse it and pass their
        /// own security to SetStartedOpenTabItemAsync instead.
        /// </summary>
        private static MyLanguageEditor _myLanguageEditor = null;
        /// <summary>
        /// Set by each show call and read later by SaveIndicatorToFileAndApply when the window
        /// closes, so it reflects the last page that opened the window.
        /// </summary>
        private string _pageName; //展示指标管理窗口的页面名称: "MainPage""Single_KLine""Futures_Kline"
        
        private IndicatorWindowManager()
        {
        }

        public static IndicatorWindowManager Instance
        {
            get
            {
                if (_manager == null)
                {
                    lock (_lock)
                    {
                        if (_manager == null)
                        {
                            _manager = new IndicatorWindowManager();
                        }
                    }
                }

                return _manager;
            }
        }
        


        /// <summary>
        /// Chart callers supply the indicators from their toggle buttons. Other callers get the
        /// page's stored candle indicator set. Because ShowDialog is modal, the returned task
        /// completes only after the window closes, or at once if it was already visible.
        /// </summary>
        public async Task ShowIndicatorWinAsync(string pageName, Period period, string indicatorId, IndicatorManagerBtnListDto indicatorBtnList,
            IndicatorManagerFromType fromType, Security security)
        {
            if (string.IsNullOrEmpty(pageName))
                pageName = QuotationLayoutKeys.IndexFuture;
            _pageName = pageName;

            // Runs only when no window exists, either on first use or after CleanupAndCloseWindow
            // has released the previous one. The handlers are therefore attached once per window
            // instance.
            if (_indicatorManageWindow == null)
            {
                _indicatorManageWindow = new WeldalioWindow(false, false)
                {
                    Width = 1040,
                    Height = 656,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = LayoutWindowManager.GetWindowWithInCursor()
                };
                _indicatorManageWindow.HideMInBtn();
                _indicatorManageWindow.Loaded += IndicatorShopWindow_Loaded;
                _indicatorManageWindow.Closing += IndicatorManageWindow_Closing;
            }
            // A config whose four layout sizes are all zero or negative comes back as null. It is
            // then treated as missing, and the window opens in Normal state.
            var config = NormalizeIndicatorWindowConfig(AppService.ConfigAccessor.Get<IndicatorWindowConfig>());
            // 检查配置文件中的指标id是否存在 支持老版通过指标名称打开
            if (config != null && string.IsNullOrEmpty(config.LastSelectIndicatorId) && !string.IsNullOrEmpty(config.LastSelectIndicatorName))
            {
                // 先检查ForceReplaceNameIndicatorDic，处理自定义指标名称
                if (IndicatorConfig.Instance.ForceReplaceNameIndicatorDic.TryGetValue(config.LastSelectIndicatorName, out var forceId))
                {
                    // A name in the forced-replacement table wins over the standard table, so a
                    // custom indicator that shares a standard name resolves to the custom id.
                    config.LastSelectIndicatorId = forceId;
                }
                // 再检查IndicatorKeyToIdDic（标准指标名称到ID映射）
                else if (IndicatorConfig.Instance.IndicatorKeyToIdDic.TryGetValue(config.LastSelectIndicatorName, out var indicatorInfo))
                {
                    // The standard table maps a name to a tuple. Its second item is the id. If the
                    // name is in neither table, the id stays empty.
                    config.LastSelectIndicatorId = indicatorInfo.Item2;
                }
            }

            var candleIndicatorList = new List<string>();
            // Empty entries are dropped. Main-chart ids come before deputy-chart ids, and the list
            // keeps duplicates that appear in both.
            if ((fromType == IndicatorManagerFromType.MainChart ||
                 fromType == IndicatorManagerFromType.DeputyChart) &&
                indicatorBtnList != null)
            {
                var mainIndicator = (from x in indicatorBtnList.AllMainToggleBtnList
                                     where !string.IsNullOrEmpty(x)
                                     select x).ToList();
                var deputyIndicator = (from x in indicatorBtnList.AllDeputyToggleBtnList
                                       where !string.IsNullOrEmpty(x)
                                       select x).ToList();
                candleIndicatorList.AddRange(mainIndicator);
                candleIndicatorList.AddRange(deputyIndicator);
            }
            else
            {
                // A missing dictionary entry leaves indicatorInfo null, which triggers the
                // IndicatorConfigManager lookup for the same page.
                IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic.TryGetValue(_pageName,
                    out var indicatorInfo);
                if (indicatorInfo == null)
                    indicatorInfo = IndicatorConfigManager.Instance.GetCandleIndicators(_pageName);

                candleIndicatorList = indicatorInfo.ToList();
            }
            if (_myLanguageEditor==null)
            {
                // Subscribing only on creation keeps each console event bound to the editor
                // exactly once, however many times the window is shown.
                _myLanguageEditor = new MyLanguageEditor(security);
                AppService.ConsoleEvent.IndicatorSquareInstallChangeEvent +=
                    _myLanguageEditor.HandleIndicatorSquareInstallChangeEvent;
                AppService.ConsoleEvent.IndicatorCustomPushEvent+=
                    _myLanguageEditor.HandleIndicatorPushEvent;
            }
            // The editor is detached from any closed window in CleanupAndCloseWindow, so it can be
            // parented again here.
            _indicatorManageWindow.Content = _myLanguageEditor;
            await _myLanguageEditor.SetStartedOpenTabItemAsync(security, config, pageName, period, indicatorId,
                candleIndicatorList, fromType, _indicatorManageWindow, string.Empty, string.Empty);
            if (config != null)
            {
                //设置窗口最大化时，需要放到set中，否则会导致上次打开是最大化，这次打开是非最大化，窗口的恢复尺寸就会不准确
                _indicatorManageWindow.WindowState = config.IsMaximum ? WindowState.Maximized : WindowState.Normal;
            }
            else
            {
                _indicatorManageWindow.WindowState = WindowState.Normal;
            }

            // Records the show action before the dialog blocks.
            BratenorControl.SendActionInPage(24968, BratenorKeyInput.NoneKey,
          BratenorMouseInput.LeftButtonDown, new string[] { "指标管理", "显示" });
            // If the window is already on screen, the editor has just been reconfigured in place
            // and no second dialog loop is started.
            if (!_indicatorManageWindow.IsVisible)
                _indicatorManageWindow.ShowDialog();
        }

        /// <summary>
        /// 展示新建自定义指标窗口
        /// </summary>
        public async Task ShowNewIndicatorWinAsync(string sourceCode, Security security,string paramJson)
        {
            // Fixed to the IndexFuture page, so the candle indicator set and the set saved on
            // close belong to that page.
            _pageName = QuotationLayoutKeys.IndexFuture;
            if (_indicatorManageWindow == null)
            {
                _indicatorManageWindow = new WeldalioWindow(false, false)
                {
                    Width = 1040,
                    Height = 656,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = LayoutWindowManager.GetWindowWithInCursor()
                };
                _indicatorManageWindow.HideMInBtn();
                _indicatorManageWindow.Loaded += IndicatorShopWindow_Loaded;
                _indicatorManageWindow.Closing += IndicatorManageWindow_Closing;
            }

            // Uses the same migration as ShowIndicatorWinAsync: a stored indicator name without an
            // id is converted, with the forced-replacement table checked first.
            var config = NormalizeIndicatorWindowConfig(AppService.ConfigAccessor.Get<IndicatorWindowConfig>(null));
            // 检查配置文件中的指标id是否存在 支持老版通过指标名称打开
            if (config != null && string.IsNullOrEmpty(config.LastSelectIndicatorId) && !string.IsNullOrEmpty(config.LastSelectIndicatorName))
            {
                // 先检查ForceReplaceNameIndicatorDic，处理自定义指标名称
                if (IndicatorConfig.Instance.ForceReplaceNameIndicatorDic.TryGetValue(config.LastSelectIndicatorName, out var forceId))
                {
                    config.LastSelectIndicatorId = forceId;
                }
                // 再检查IndicatorKeyToIdDic（标准指标名称到ID映射）
                else if (IndicatorConfig.Instance.IndicatorKeyToIdDic.TryGetValue(config.LastSelectIndicatorName, out var indicatorInfo))
                {
                    config.LastSelectIndicatorId = indicatorInfo.Item2;
                }
            }

            // Takes the stored candle ids, or the manager's defaults, because this path has no
            // chart buttons to read them from.
            IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic.TryGetValue(_pageName,
                out var indicatorInfoDict);
            if (indicatorInfoDict == null)
                indicatorInfoDict = IndicatorConfigManager.Instance.GetCandleIndicators(_pageName);

            var candleIndicatorList = indicatorInfoDict.ToList();
            if (_myLanguageEditor==null)
            {
                // Subscribes through the IConsoleEventService lookup rather than
                // AppService.ConsoleEvent. It still subscribes only when the editor is first
                // created.
                _myLanguageEditor = new MyLanguageEditor(security);
                AppService.GetService<IConsoleEventService>().
                    IndicatorSquareInstallChangeEvent +=
                    _myLanguageEditor.HandleIndicatorSquareInstallChangeEvent;
                AppService.GetService<IConsoleEventService>()
                    .IndicatorCustomPushEvent+=
                    _myLanguageEditor.HandleIndicatorPushEvent;
            }
            _indicatorManageWindow.Content = _myLanguageEditor ;
            // Opens at daily period with no preselected indicator and passes the supplied source
            // code and parameter JSON, which the ShowIndicatorWinAsync path leaves empty.
            await _myLanguageEditor.SetStartedOpenTabItemAsync(security, config, _pageName,Periods.day, string.Empty,
                candleIndicatorList, IndicatorManagerFromType.ShowThirdPartyCustomIndicator, _indicatorManageWindow,sourceCode,paramJson);
            if (config != null)
            {
                //设置窗口最大化时，需要放到set中，否则会导致上次打开是最大化，这次打开是非最大化，窗口的恢复尺寸就会不准确
                _indicatorManageWindow.WindowState = config.IsMaximum ? WindowState.Maximized : WindowState.Normal;
            }
            else
            {
                _indicatorManageWindow.WindowState = WindowState.Normal;
            }

            BratenorControl.SendActionInPage(24968, BratenorKeyInput.NoneKey,
          BratenorMouseInput.LeftButtonDown, new string[] { "指标管理", "显示" });
            if (!_indicatorManageWindow.IsVisible)
                _indicatorManageWindow.ShowDialog();
        }

        /// <summary>
        /// Forwards to the editor only when CheckEditorIsValid accepts the id and the window state,
        /// and does nothing otherwise.
        /// </summary>
        public void UpdateReviewingIndicatorStatus(string indicatorId)
        {
            if (!CheckEditorIsValid(indicatorId))
                return;
            _myLanguageEditor.UpdateReviewingIndicatorStatus(indicatorId);
        }

        public void PassIndicatorValueToFront(string indicatorId)
        {
            if (!CheckEditorIsValid(indicatorId))
                return;
            _myLanguageEditor.PassIndicatorValueToFront(indicatorId);
        }

        /// <summary>
        /// Returns false when the id is null or empty, no window exists, the window's Visibility is
        /// Hidden, or no editor exists. Any other Visibility value passes.
        /// </summary>
        private bool CheckEditorIsValid(string indicatorId)
        {
            if(string.IsNullOrEmpty(indicatorId))
                return false;
            if (_indicatorManageWindow == null)
                return false;
            if (_indicatorManageWindow.Visibility == Visibility.Hidden)
                return false;
            if(_myLanguageEditor == null)
                return false;
            return true;
        }

        /// <summary>
        /// 指标管理窗口关闭时,提示是否自动存储本地
        /// 点击主界面按钮关闭指标页面，如果没有更新发布指标，直接将修改后的指标排序/是否显示等参数存储在IndicatorConfig中
        /// 如果更新发布了指标，将修改后的本地指标存储 覆盖用户存储的指标，并向服务器提交更新信息
        /// </summary>
        private async void IndicatorManageWindow_Closing(object sender, CancelEventArgs e)
        {
            // The handler is async void. WPF reads e.Cancel when the handler reaches its first
            // await, so the Cancel = true set first is what WPF sees on the normal path.
            try
            {
                // 默认先取消关闭，等异步操作完成后再决定
                e.Cancel = true;
                
                if (_indicatorManageWindow == null || _myLanguageEditor == null)
                {
                    // This runs before any await, so here clearing Cancel lets the close go ahead
                    // immediately.
                    e.Cancel = false;
                    return;
                }

                // 执行异步检查
                if (!await _myLanguageEditor.CheckAllDragIndicatorSavedAsync())
                {
                    // The editor reported unsaved drag changes, so Cancel stays true and the
                    // window remains open.
                    return;
                }
                // Runs before the editor's own saves, so the page's indicator set is written and
                // broadcast first.
                SaveIndicatorToFileAndApply();
                if (_myLanguageEditor != null)
                {
                    _myLanguageEditor.TrySaveCustomIndicatorOrder();
                    _myLanguageEditor.TrySaveIndicatorWindowConfig();
                }

                // 将焦点设置到父窗口，防止焦点回到任务栏
                if (_indicatorManageWindow?.Owner != null)
                {
                    _indicatorManageWindow.Owner.Focus();
                }

                // After the await, the real close is the deferred Close inside
                // CleanupAndCloseWindow. It does not re-enter this handler because that method
                // detaches it first.
                CleanupAndCloseWindow();
                e.Cancel = false;
            }
            catch(Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "IndicatorManageWindow_Closing error ");
                e.Cancel = false;
                // On any failure the window is still released and closed, so an error cannot leave
                // a window that refuses to close.
                CleanupAndCloseWindow();
            }
        }
        /// <summary>
        /// 清理资源并关闭窗口
        /// </summary>
        private void CleanupAndCloseWindow()
        {
            if (_indicatorManageWindow != null)
            {
                // Removing Closing first means the deferred Close below skips the save-and-check
                // logic. Without this, that logic would run again on the window being closed.
                _indicatorManageWindow.Closing -= IndicatorManageWindow_Closing;
                _indicatorManageWindow.Loaded -= IndicatorShopWindow_Loaded;

                var windowToClose = _indicatorManageWindow;
                // After this, the next show call builds a new window, and CheckEditorIsValid and
                // the Loaded handler see no window.
                _indicatorManageWindow = null; // 清除此引用，防止在异步关闭期间发生重入

                // 将关闭操作推迟到构建创建上下文
                // 这允许ShowDialog()方法的高层次返回
                windowToClose.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The shared editor is released first, so a later window can take it
                        // even where Close throws.
                        windowToClose.Content = null;
                        windowToClose.Close();
                    }
                    catch (Exception closeEx)
                    {
                        //可能会发生快速点击指标管理和取消时导致的callback放置异常，需仔细检查一下 当前方式是捕获异常 可根据实际情况修改
                        APMLogger.AddQuoteExceptionAndLocal(closeEx, "CleanupAndCloseWindow 关闭指标窗口时出错");
                    }
                }));
            }
        }

        /// <summary>
        /// Rebuilds the page's indicator id set from the editor's modified indicators. The candle
        /// id is always added first, and then each child indicator id of each non-null modified
        /// indicator. Example: children A,B in one and B,C in another give {candle, A, B, C},
        /// because the HashSet drops the repeated B.
        /// </summary>
        private void SaveIndicatorToFileAndApply()
        {
            try
            {
                // Skips saving until the editor has finished initialising, so the page's stored
                // set is not overwritten while the editor is still loading.
                if(_myLanguageEditor == null || !_myLanguageEditor.IsInitFinished)
                    return;
                if(string.IsNullOrEmpty(_pageName))
                    return;
                IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic.TryGetValue(_pageName,
                    out var indicatorList);
                // When the page has no entry, a new set is registered in the shared dictionary.
                // Either way the set is then filled in place, so the dictionary entry holds the
                // new ids.
                if (indicatorList == null)
                {
                    indicatorList = new HashSet<string>();
                    IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic[_pageName] = indicatorList;
                }

                indicatorList.Clear();
                indicatorList.Add(IndicatorIds.CandleIndicatorId);
                var ret = _myLanguageEditor.GetModifiedIndicators();
                foreach (var modifiedIndicator in ret)
                {
                    if (modifiedIndicator != null)
                    {
                        // 遍历每个修改过的指标的ChildItems
                        foreach (var renderItemViewModel in modifiedIndicator.ChildItems)
                        {
                            indicatorList.Add(renderItemViewModel.IndicatorId);
                        }
                    }
                }

                // The same set is written to file and then passed to listeners that restore the
                // page's indicator panel.
                IndicatorConfig.SaveIndicatorToFile(_pageName, indicatorList);

                AppService.ConsoleEvent.InvokeRestoreIndicatorPanel(indicatorList, _pageName);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "IndicatorManageWin.SaveIndicatorToFileAndApply error ");
            }
        }

        /// <summary>
        /// The guard covers a Loaded event that arrives after CleanupAndCloseWindow has already
        /// cleared the window reference.
        /// </summary>
        private void IndicatorShopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_indicatorManageWindow == null)
                return;
            _indicatorManageWindow.SetTitleContentByKey(@"IndexManager.IndexManager");
            _indicatorManageWindow.Title = "指标管理";
            _indicatorManageWindow.BorderThickness = new Thickness(1);
            _indicatorManageWindow.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
        }

        /// <summary>
        /// Treats a config with no positive layout size as absent. Example: all four sizes at 0
        /// returns null, while a left container width of 300 with the rest at 0 keeps the config.
        /// </summary>
        private static IndicatorWindowConfig NormalizeIndicatorWindowConfig(IndicatorWindowConfig config)
        {
            if (config == null)
                return null;
            if (config.LeftContainerWidth <= 0 && config.RightContainerWidth <= 0 &&
                config.LeftTopTreeViewHeight <= 0 && config.LeftBottomTreeViewHeight <= 0)
            {
                return null;
            }

            return config;
        }
    }
}
