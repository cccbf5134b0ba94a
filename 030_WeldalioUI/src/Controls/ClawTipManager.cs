/*
 * Keeps a record of the ClawTip shown through it and of its message, so that a repeated request
 * does not restart the tip. ShowCore works under a lock. It ignores a request whose message
 * equals, ordinally, that of the tip still visible. Otherwise it closes the current tip, calls the
 * supplied factory, and records the returned tip and message. A Closed handler clears the record,
 * but only if the record still points at the tip that closed.
 */
using System;

namespace Weldalio.UI.Controls
{
    public static class ClawTipManager
    {
        private static readonly object _lock = new object();
        private static ClawTip _currentToast;

        private static string _currentMessage;

        /// <summary>
        /// 相对目标控件显示 ClawTip 提示。
        /// 如果已经显示相同内容的提示，则不重复显示；如果显示不同内容，则先关闭旧的再显示新的。
        /// </summary>
        public static void Show(System.Windows.FrameworkElement target,
            TipPlacement placement, string message)
        {
            // The factory is a lambda, so ClawTip.Show only runs if ShowCore decides that a new
            // tip is needed.
            ShowCore(message, () => ClawTip.Show(target, placement, message));
        }

        /// <summary>
        /// 在显示前查询是否已显示相同内容的 ClawTip。
        /// </summary>
        private static void ShowCore(string message, Func<ClawTip> createToast)
        {
            lock (_lock)
            {
                var isVisible = _currentToast != null && _currentToast.IsVisible;
                // The comparison is ordinal, so "Save" and "save" count as different messages and
                // the second one replaces the first.
                if (isVisible && string.Equals(_currentMessage, message, StringComparison.Ordinal))
                {
                    return;
                }

                if (isVisible)
                    CloseCurrentImmediately();
                
                _currentMessage = message;
                _currentToast = createToast();
                _currentToast.Closed += (s, e) =>
                {
                    lock (_lock)
                    {
                        // The reference check keeps a late Closed event from an older tip from
                        // wiping the record of a newer one.
                        if (ReferenceEquals(_currentToast, s))
                        {
                            _currentToast = null;
                            _currentMessage = null;
                        }
                    }
                };
            }
        }

        private static void CloseCurrentImmediately()
        {
            try
            {
                // Any exception from Close is swallowed. The finally block resets both fields
                // whether or not Close succeeded.
                _currentToast?.Close();
            }
            catch
            {
                // ignore
            }
            finally
            {
                _currentToast = null;
                _currentMessage = null;
            }
        }
    }
}
