/*
 * Adds a chart right-click menu entry that opens a modal dialog, asks TradePointManager to refresh
 * one year of buy/sell mark history, and shows waiting, timeout and final result text with up to
 * three attempts. Attempt counts and run status live in one static session object that all menu
 * items share, keyed by the current account string and the manager's selection version. The
 * dialog's controls are static fields: ShowRepairDialog creates them and the dialog's Closed
 * handler nulls them, so every helper checks for null first. A confirm click starts a run, awaits
 * the refresh, and then ends the run and renders the outcome in its finally block. Two handlers,
 * subscribed once per process, receive stage changes and late completions from the manager and
 * marshal them to the UI dispatcher, where they update the dialog only while it is open.
 */
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Kline右键菜单【修正交易标记数据】项；失败后本轮内允许重试3次。
    /// </summary>
    public class FixTradeMarkDataMenuItem : MenuItem, IMenuItem
    {
        private const string TitleResourceKey = "Charting.FixTradeMark.Title";
        private const string BodyResourceKey = "Charting.FixTradeMark.Body";
        private const string ConfirmButtonTextKey = "Charting.FixTradeMark.ConfirmButton";
        private const string WaitingReplyKey = "Charting.FixTradeMark.WaitingReply";
        private const string AttemptSuffixKey = "Charting.FixTradeMark.AttemptSuffix";
        private const string WaitingTimeoutKey = "Charting.FixTradeMark.WaitingTimeout";
        private const string SuccessResultKey = "Charting.FixTradeMark.SuccessResult";
        private const string PartialResultKey = "Charting.FixTradeMark.PartialResult";
        private const string FailResultKey = "Charting.FixTradeMark.FailResult";
        private const string FailAttemptSuffixKey = "Charting.FixTradeMark.FailAttemptSuffix";
        private const string OpenRetryInfoKey = "Charting.FixTradeMark.OpenRetryInfo";
        private const string FailTimeoutHintKey = "Charting.FixTradeMark.FailTimeoutHint";
        private const string TimeoutPartialExtendKey = "Charting.FixTradeMark.TimeoutPartialExtend";

        /// <summary>
        /// Static so the enabled state and failure count survive from one context-menu instance and
        /// dialog to the next; the click handler, the late-completion handler and the result
        /// renderer all read it.
        /// </summary>
        private static readonly FixTradeMarkMenuSessionState _menuSessionState = new FixTradeMarkMenuSessionState();
        /// <summary>
        /// Each flag is 0 until the matching static handler is subscribed, then 1; Interlocked
        /// keeps subscription to one per process however many menu items are constructed.
        /// </summary>
        private static int _lateCompletionHandlerRegistrationState;
        private static int _stageHandlerRegistrationState;

        /// <summary>
        /// Only one dialog exists at a time; these references are set in ShowRepairDialog and
        /// cleared on close, so a callback that arrives after close finds null and does nothing.
        /// </summary>
        private static ColorSettingWindow _activeDialog;
        private static TextBlock _progressText;
        private static ProgressBar _progressBar;
        private static TextBlock _errorText;
        private static StackPanel _progressPanel;
        /// <summary>
        /// Records whether _progressPanel has been added to the dialog grid; it is reset on close
        /// so the next dialog's new panel gets attached again.
        /// </summary>
        private static bool _progressElementAttached;
        private static WeldalioPrimaryButton _confirmButton;

        public string HeaderTextKey { get; set; } = "Charting.FixTradeMark.HeaderText";

        public FixTradeMarkDataMenuItem()
        {
            SetResourceReference(HeaderProperty, HeaderTextKey);
            SetResourceReference(StyleProperty, typeof(MenuItem));
            Click += FixTradeMarkDataMenuItem_Click;
            // Called from every constructor, but the registration flags make repeated calls return
            // at once.
            AttachLateCompletionHandler();
            AttachStageHandler();
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            string account = GetCurrentTradeAccount();
            // The item shows only outside the trend period and while logged in; enablement is
            // decided separately from the session state for the account key and selection version
            // read at this moment.
            Visibility = period != Periods.trend && trader_instance.instance.is_loging
                ? Visibility.Visible : Visibility.Collapsed;
            IsEnabled = _menuSessionState.ShouldEnable(account, TradePointManager.instance.CandleAccountSelectionVersion);
        }

        private void FixTradeMarkDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Both submenus are closed before ShowDialog blocks, so the menu does not stay open
            // behind the modal dialog.
            IsSubmenuOpen = false;
            if (Parent is MenuItem parentMenu)
            {
                parentMenu.IsSubmenuOpen = false;
            }
            ShowRepairDialog();
        }

        private static string GetCurrentTradeAccount()
        {
            // The selection key wins when it is not blank; otherwise two IDs are joined with "|",
            // e.g. "A" and null give "A|", and two nulls give "|".
            string key = TradePointManager.instance.CandleAccountSelectionKey;
            if (!string.IsNullOrWhiteSpace(key))
            {
                return key;
            }
            return (TradePointManager.instance.CANDLEQSID ?? string.Empty)
                + "|" + (TradePointManager.instance.CANDLEZJZH ?? string.Empty);
        }

        private static void ShowRepairDialog()
        {
            // Row 0 holds the body text; the Auto row added later receives the progress panel only
            // when something first needs to be shown.
            ColorSettingWindow dialog = new ColorSettingWindow(TitleResourceKey)
            {
                MinHeight = 300,
                Width = 470,
                SizeToContent = SizeToContent.Height
            };
            dialog.SetTitleContentByKey(TitleResourceKey);
            dialog.AddColumnDefinitions(100, GridUnitType.Star);
            dialog.AddRowDefinitions(100, GridUnitType.Star);
            TextBlock body = new TextBlock
            {
                Text = Helpers.GetSpecialResourceValue(BodyResourceKey),
                FontSize = 14,
                TextWrapping = TextWrapping.Wrap,
                Width = 380,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(20, 16, 20, 8)
            };
            body.SetForegroundKey(BrushKeys.Gray8);
            dialog.AddElement(body, 0, 0);

            // These controls are built every time but stay detached until EnsureProgressAttached
            // adds the panel at column 0, row 1.
            _progressText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            _progressText.SetForegroundKey(BrushKeys.Gray8);
            _progressBar = new ProgressBar { Width = 140, Height = 6, Minimum = 0, Maximum = 100, IsIndeterminate = true, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0) };
            _progressBar.SetResourceReference(StyleProperty, typeof(ProgressBar));
            _progressBar.SetResourceReference(Control.ForegroundProperty, BrushKeys.Blue6);
            StackPanel progressRow = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            progressRow.Children.Add(_progressText);
            progressRow.Children.Add(_progressBar);
            _errorText = new TextBlock { FontSize = 11, TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(0, 2, 0, 0), Visibility = Visibility.Collapsed };
            _errorText.SetForegroundKey(BrushKeys.Gray7);
            _progressPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical, Margin = new Thickness(12, 0, 12, 6), Visibility = Visibility.Collapsed };
            _progressPanel.Children.Add(progressRow);
            _progressPanel.Children.Add(_errorText);

            dialog.AddRowDefinitions(0, GridUnitType.Auto);
            _confirmButton = new WeldalioPrimaryButton
            {
                ContentKey = ConfirmButtonTextKey,
                Margin = new Thickness(12, 0, 12, 0),
                Width = 80
            };
            _confirmButton.Click += ConfirmButton_Click;
            dialog.AddButton(_confirmButton, Dock.Right);

            // Must be set before the retry notice below, because ShowProgressText attaches the
            // panel through _activeDialog and would skip it while that is null.
            _activeDialog = dialog;
            // Reopening after earlier failures shows, e.g., "1 of 3" with a stopped bar, so the
            // user sees how many tries remain.
            if (_menuSessionState.FailedAttempts > 0)
            {
                ShowProgressText(string.Format(CultureInfo.CurrentCulture, GetResource(OpenRetryInfoKey), _menuSessionState.FailedAttempts, 3));
            }
            // Clearing every static control reference makes late stage or completion callbacks,
            // and a click that is still queued, skip a dialog that is gone.
            dialog.Closed += (_, _) =>
            {
                _activeDialog = null;
                _progressText = null;
                _progressBar = null;
                _errorText = null;
                _progressPanel = null;
                _progressElementAttached = false;
                _confirmButton = null;
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// async void event handler: an exception from the refresh is caught below and turned into
        /// a failed result, so it never leaves the handler.
        /// </summary>
        private static async void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Guards against a click that arrives after the dialog has closed and the statics were
            // nulled.
            if (_confirmButton == null || _activeDialog == null) { return; }
            string account = GetCurrentTradeAccount();
            // Account and version are captured before the await, so EndRun credits the same
            // session even if the selection changes during the refresh.
            long selectionVersion = TradePointManager.instance.CandleAccountSelectionVersion;
            if (!_menuSessionState.TryBeginRun(account, selectionVersion))
            {
                // 已超额：提示并锁定
                _confirmButton.IsEnabled = false;
                ShowProgressText(GetResource(FailResultKey)
                    + string.Format(CultureInfo.CurrentCulture, GetResource(FailAttemptSuffixKey),
                        3, 3));
                // No run began, so EndRun is not called on this path.
                return;
            }
            // Example: after two earlier failures this becomes 3 and the waiting text reads
            // attempt 3 of 3.
            int attempt = _menuSessionState.FailedAttempts + 1; // 用户显式确认的尝试序号（1..3）

            // 发起本次尝试
            _confirmButton.IsEnabled = false;
            ShowWaiting(attempt, 3);

            BsHistoryManualRefreshResult result = null;
            try
            {
                result = await TradePointManager.instance.UpdateOneYearBsHistoryAsync();
            }
            catch (Exception exception)
            {
                // The exception becomes a result with RequestSent false, so the finally block
                // renders it as an ordinary failure and shows its message as the short reason.
                Logger.Error($"修正交易标记数据失败：{exception}", true);
                result = new BsHistoryManualRefreshResult
                {
                    RequestSent = false,
                    Success = false,
                    Message = exception.Message,
                    FailureReason = exception.Message
                };
            }
            finally
            {
                // A null result counts as failure. EndRun runs before ApplyFinalResult, so the
                // failure count shown there already includes this attempt: the first failure reads
                // 1 of 3.
                bool success = result != null && result.Success;
                _menuSessionState.EndRun(account, selectionVersion, success);
                ApplyFinalResult(result, success);
            }
        }

        private static void AttachLateCompletionHandler()
        {
            // CompareExchange returns the previous value, so any non-zero value means another call
            // already subscribed.
            if (System.Threading.Interlocked.CompareExchange(ref _lateCompletionHandlerRegistrationState, 1, 0) != 0)
            {
                return;
            }
            try
            {
                TradePointManager.instance.ManualBsHistoryRefreshLateCompleted += HandleLateRefreshCompleted;
            }
            catch
            {
                // The flag is rolled back so a later constructor can try again, and the exception
                // is rethrown to the constructor.
                System.Threading.Volatile.Write(ref _lateCompletionHandlerRegistrationState, 0);
                throw;
            }
        }

        private static void AttachStageHandler()
        {
            if (System.Threading.Interlocked.CompareExchange(ref _stageHandlerRegistrationState, 1, 0) != 0)
            {
                return;
            }
            try
            {
                TradePointManager.instance.ManualBsHistoryStageChanged += HandleStageChanged;
            }
            catch
            {
                System.Threading.Volatile.Write(ref _stageHandlerRegistrationState, 0);
                throw;
            }
        }

        private static void HandleLateRefreshCompleted(BsHistoryManualRefreshResult result)
        {
            // The manager may raise this off the UI thread, so the work is queued on the
            // dispatcher; with no Application or Dispatcher it is dropped.
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                if (_activeDialog == null || result == null || !result.Late) { return; }
                // While a run is active, the awaited result owns the dialog, so a late result from
                // an earlier request does not overwrite the current waiting display.
                if (_menuSessionState.IsRunInProgress) { return; }
                if (result.Success)
                {
                    // Credited to the account and version current when the callback runs, not
                    // those of the click that sent the request.
                    _menuSessionState.RecordLateSuccess(GetCurrentTradeAccount(), TradePointManager.instance.CandleAccountSelectionVersion);
                }
                ApplyFinalResult(result, result.Success);
            }));
        }

        private static void HandleStageChanged(BsHistoryRepairStage stage)
        {
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                if (_activeDialog == null) { return; }
                if (stage == BsHistoryRepairStage.Waiting)
                {
                    // The stage event carries no attempt number, so the session state supplies the
                    // one to display.
                    ShowWaiting(_menuSessionState.NextAttemptNumber, 3);
                }
                else if (stage == BsHistoryRepairStage.Timeout)
                {
                    ShowTimeout(); // 仅进度文案，保留等待进度条与重试入口
                }
                else if (stage == BsHistoryRepairStage.TimeoutPartial)
                {
                    ShowTimeoutPartial();
                }
            }));
        }

        private static void ShowWaiting(int attempt, int maxAttempts)
        {
            if (_progressText == null || _progressBar == null) { return; }
            string text = GetResource(WaitingReplyKey);
            // Callers pass 3, so the "attempt n of m" suffix is always appended; it would be
            // dropped only for a single allowed attempt.
            if (maxAttempts > 1)
            {
                text += string.Format(CultureInfo.CurrentCulture, GetResource(AttemptSuffixKey), attempt, maxAttempts);
            }
            // ShowProgress makes the bar visible again after ApplyFinalResult collapsed it in an
            // earlier final state.
            ShowProgress();
            HideErrorLine();
            _progressText.Text = text;
            RestartIndeterminate();
        }

        private static void ShowTimeout()
        {
            if (_progressText == null || _progressBar == null) { return; }
            ShowProgress();
            HideErrorLine();
            _progressText.Text = GetResource(WaitingTimeoutKey);
            RestartIndeterminate();
        }

        private static void ShowTimeoutPartial()
        {
            // Like ShowTimeout, this changes only the text and restarts the bar, leaving the
            // confirm button as it is.
            ShowProgress();
            HideErrorLine();
            _progressText.Text = GetResource(TimeoutPartialExtendKey);
            RestartIndeterminate();
        }

        /// <summary>
        /// 终态落地（异步返回与延迟完成回调统一入口）：成功/部分完成/失败3态。
        /// 长文案放进度文案区，错误行只放短原因。
        /// </summary>
        private static void ApplyFinalResult(BsHistoryManualRefreshResult result, bool success)
        {
            // If the dialog has closed, nothing is drawn, but the caller has already updated the
            // session state, so the outcome is still counted.
            if (_progressText == null || _progressBar == null || _progressPanel == null) { return; }

            string mainText;
            string errorText = string.Empty;
            // A partial success fills the two placeholders with the counts, e.g. AccumulatedCount
            // 200 and MissingCount 5, and puts the server message on the short error line.
            if (success && result != null && result.Partial)
            {
                mainText = string.Format(CultureInfo.CurrentCulture, GetResource(PartialResultKey),
                    result.AccumulatedCount, result.MissingCount);
                errorText = result.Message ?? string.Empty;
            }
            else if (success)
            {
                mainText = GetResource(SuccessResultKey);
            }
            else
            {
                string reason = BuildShortFailureReason(result);
                // FailedAttempts already includes this failure, because EndRun or
                // RecordLateSuccess ran before this call.
                int attempt = _menuSessionState.FailedAttempts;
                int max = 3;
                mainText = GetResource(FailResultKey);
                if (max > 1)
                {
                    mainText += string.Format(CultureInfo.CurrentCulture, GetResource(FailAttemptSuffixKey), attempt, max);
                }
                if (reason.Length > 0)
                {
                    errorText = reason;
                }
            }

            EnsureProgressAttached();
            _progressPanel.Visibility = Visibility.Visible;
            _progressText.Visibility = Visibility.Visible;
            // In a final state the bar is hidden and only the text remains.
            _progressBar.Visibility = Visibility.Collapsed;
            _progressText.Text = mainText;
            if (_errorText != null)
            {
                _errorText.Text = errorText;
                _errorText.Visibility = errorText.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_confirmButton != null)
            {
                // Success removes the button for the rest of this dialog; after a failure it stays
                // usable only while fewer than three attempts have failed, so the third failure
                // locks it.
                if (success)
                {
                    _confirmButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _confirmButton.Visibility = Visibility.Visible;
                    _confirmButton.IsEnabled = _menuSessionState.FailedAttempts < 3;
                }
            }
        }

        private static void ShowProgress()
        {
            EnsureProgressAttached();
            _progressPanel.Visibility = Visibility.Visible;
            _progressText.Visibility = Visibility.Visible;
            _progressBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 首次显示时将进度区挂入对话框。
        /// </summary>
        private static void EnsureProgressAttached()
        {
            if (_progressPanel == null || _activeDialog == null) { return; }
            if (!_progressElementAttached)
            {
                _activeDialog.AddElement(_progressPanel, 0, 1);
                _progressElementAttached = true;
            }
        }

        private static void RestartIndeterminate()
        {
            if (_progressBar == null) { return; }
            // Switching indeterminate mode off and on, with the value reset, restarts the
            // animation for the new stage.
            _progressBar.IsIndeterminate = false;
            _progressBar.Value = 0;
            _progressBar.IsIndeterminate = true;
        }

        private static void HideErrorLine()
        {
            if (_errorText != null)
            {
                _errorText.Text = string.Empty;
                _errorText.Visibility = Visibility.Collapsed;
            }
        }

        private static void ShowProgressText(string text)
        {
            ShowProgress();
            if (_progressText != null)
            {
                _progressText.Text = text;
                // Informational text shows a stopped bar rather than a moving one.
                _progressBar.IsIndeterminate = false;
                _progressBar.Value = 0;
            }
        }

        /// <summary>
        /// 失败短原因（最多30字）。
        /// </summary>
        private static string BuildShortFailureReason(BsHistoryManualRefreshResult result)
        {
            // A null result gives an empty reason, so the error line stays hidden.
            if (result == null) { return string.Empty; }
            // A timeout uses a fixed hint in place of the raw failure text.
            if (result.TimedOut)
            {
                return GetResource(FailTimeoutHintKey);
            }
            string raw = result.FailureReason ?? string.Empty;
            // 截取到首个换行/分号/句号之前，控制展示量
            int cut = raw.IndexOfAny(new[] { '\r', '\n', '；', '。' });
            if (cut > 0) { raw = raw.Substring(0, cut); }
            // Text longer than 30 characters becomes its first 30 plus an ellipsis; Trim runs
            // afterwards, so leading spaces can make the result shorter.
            if (raw.Length > 30) { raw = raw.Substring(0, 30) + "…"; }
            return raw.Trim();
        }

        private static string GetResource(string key)
        {
            string value = Helpers.GetSpecialResourceValue(key);
            // A missing or blank resource falls back to the key itself, so labels are never empty.
            return string.IsNullOrWhiteSpace(value) ? key : value;
        }
    }
}
