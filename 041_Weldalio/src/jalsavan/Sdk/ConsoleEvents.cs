using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The client's application-wide notices: a part that changes a shared state calls InvokeX,
    /// and every part listening on X (settings panels, charts, grids, the drawing tools) reacts.
    /// Each Invoke raises its event on the caller's thread; an event nobody listens on does nothing.
    /// The notices that the registered <see cref="IConsoleEventService"/> also carries (MainCodeLoaded,
    /// ChangeColorUI) are that service's, so listeners reach them under either name.
    /// AppService.ConsoleEvent is this hub under a third name (it adds no members of its own).
    /// </summary>
    public abstract class ConsoleEvents
    {
        private static IConsoleEventService Service => AppService.GetService<IConsoleEventService>();

        /// <summary>The main code table has loaded.</summary>
        public static event Action MainCodeLoaded
        {
            add { Service.MainCodeLoaded += value; }
            remove { Service.MainCodeLoaded -= value; }
        }

        /// <summary>The indicator square installed or removed an indicator (the registered service's notice).</summary>
        public static event Action<string> IndicatorSquareInstallChangeEvent
        {
            add { Service.IndicatorSquareInstallChangeEvent += value; }
            remove { Service.IndicatorSquareInstallChangeEvent -= value; }
        }

        /// <summary>A custom indicator was pushed (the registered service's notice).</summary>
        public static event Action<string> IndicatorCustomPushEvent
        {
            add { Service.IndicatorCustomPushEvent += value; }
            remove { Service.IndicatorCustomPushEvent -= value; }
        }

        /// <summary>Drawn lines pushed by the cloud store: DrawlineDataPushEvent under the newer manager's name.</summary>
        public static event Action<string> DrawLinePushEvent
        {
            add { DrawlineDataPushEvent += value; }
            remove { DrawlineDataPushEvent -= value; }
        }

        /// <summary>A warning line was added, moved or removed: the charts reload theirs.</summary>
        public static event Action WarningLineChanged;

        /// <summary>The warning lines are to be drawn anew.</summary>
        public static event Action NotifyDrawWarnLine;

        /// <summary>The stop-loss lines' lock was switched.</summary>
        public static event Action SetStopLossLock;

        /// <summary>An indicator's parameters were applied by hand: its users take them anew (the indicator id).</summary>
        public static event Action<string> IndicatorParameterForceUpdateEvent;

        /// <summary>A page's indicator panels are to be restored (the indicator ids and the page name).</summary>
        public static event Action<HashSet<string>, string> RestoreIndicatorPanelHandler;

        /// <summary>Hands a command to the futures helper: the future-helper console command, run on the main
        /// window, as the chart groups send theirs.</summary>
        public static void InvokeFutureHelper(Weldalio.Sdk.FutureHelperCommandArg arg)
        {
            Weldalio.Sdk.ConsoleCommands.future_helper_command.command.Execute(arg, System.Windows.Application.Current?.MainWindow);
        }

        /// <summary>The small window is to open (the kind the caller passes).</summary>
        public static event Action<int> OpenSmallWindow;

        /// <summary>The rise/fall colouring was switched.</summary>
        public static event Action RiseTypeChanged;

        /// <summary>The chart period settings were applied.</summary>
        public static event Action ApplyPeriod;

        /// <summary>A docked panel's context menu opened (true) or closed (false).</summary>
        public static event Action<bool> ScalableDockContextMenuOpenStatus;

        /// <summary>A layout window closed (its window id).</summary>
        public static event Action<string> LayoutWindowClosed;

        /// <summary>Another chart function (its name) was chosen: the ones in progress drop their state.</summary>
        public static event Action<string> NotifyCancelChartFunctionState;

        /// <summary>The business-line marks are to be cleared.</summary>
        public static event Action ClearBusinessLineStatus;

        /// <summary>The line-drawing share manager is to open for a market id, a code and a period.</summary>
        public static event Action<string, string, string> OpenShareManagerWindowEvent;

        /// <summary>The update check is to open.</summary>
        public static event Action OpenCheckVersionUpdateEvent;

        /// <summary>Drawn lines pushed by the cloud store (the pushed text).</summary>
        public static event Action<string> DrawlineDataPushEvent;

        /// <summary>A hotkey's binding changed: its explanation is to be shown anew.</summary>
        public static event Action<HotkeyEnum> ChangeHotKeyExplain;

        /// <summary>The community tab is to open (whether to show it, and for which security).</summary>
        public static event Action<bool, Security> OpenCommunityTabEvent;

        public static event Action ChangeFloatSetting;

        public static event Action ApplySettings;

        public static event Action ActivateIndexL2Event;

        public static event Action ChangeAccout;

        public static event Action SmallWindowAwakeMainWindow;

        public static void InvokeRiseTypeChanged() => RiseTypeChanged?.Invoke();

        public static void InvokeApplyPeriod() => ApplyPeriod?.Invoke();

        /// <summary>Asks the chart settings window to show its axis page (ChartConfigManager holds the event).</summary>
        public static void InvokeShowChartConfigWindowToAxisSetting() => Weldalio.Sdk.ChartConfigManager.InvokeShowChartConfigWindowToAxisSetting();

        public static void InvokeScalableDockContextMenuOpenStatus(bool isOpen) => ScalableDockContextMenuOpenStatus?.Invoke(isOpen);

        public static void InvokeCancelStateNotifyHost(string chartFunctionName) => NotifyCancelChartFunctionState?.Invoke(chartFunctionName);

        public static void InvokeClearBusinessLineStatus() => ClearBusinessLineStatus?.Invoke();

        public static void InvokeOpenShareManagerWindowEvent(string marketId, string stockCode, string period) => OpenShareManagerWindowEvent?.Invoke(marketId, stockCode, period);

        public static void InvokeOpenCheckVersionUpdateEvent() => OpenCheckVersionUpdateEvent?.Invoke();

        public static void InvokeChangeHotKeyExplain(HotkeyEnum hotkey) => ChangeHotKeyExplain?.Invoke(hotkey);

        public static void InvokeOpenCommunityTabEvent(bool show, Security security) => OpenCommunityTabEvent?.Invoke(show, security);

        /// <summary>The same notice for the security a market and a code name.</summary>
        public static void InvokeOpenCommunityTabEvent(bool show, string market, string code) => InvokeOpenCommunityTabEvent(show, new Security(market, code));

        public static void InvokeChangeFloatSetting() => ChangeFloatSetting?.Invoke();

        public static void InvokeApplySettings() => ApplySettings?.Invoke();

        public static void InvokeActivateIndexL2Event() => ActivateIndexL2Event?.Invoke();

        public static void InvokeChangeAccout() => ChangeAccout?.Invoke();

        public static void InvokeChangeColorUI() => Service.InvokeChangeColorUI();

        public static void InvokeSmallWindowAwakeMainWindow() => SmallWindowAwakeMainWindow?.Invoke();

        public static void InvokeWarningLineChanged() => WarningLineChanged?.Invoke();

        public static void InvokeSetStopLossLock() => SetStopLossLock?.Invoke();

        public static void InvokeIndicatorParameterForceUpdateEvent(string indicatorId) => IndicatorParameterForceUpdateEvent?.Invoke(indicatorId);

        public static void InvokeRestoreIndicatorPanel(HashSet<string> indicatorIds, string pageName) => RestoreIndicatorPanelHandler?.Invoke(indicatorIds, pageName);

        public static void InvokeOpenSmallWindow(int kind) => OpenSmallWindow?.Invoke(kind);
    }
}
