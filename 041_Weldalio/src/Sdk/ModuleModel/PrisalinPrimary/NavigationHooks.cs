/*
 * Tracks the page position of the selected layout page and replays it when the process runs as a
 * managed child. Capture reads the visible visual tree into a NativeTarget, or asks a page that
 * implements INativeNavigationPage to build one. QueueVisit and FlushVisitAsync turn UI changes
 * into "visit" commits. RestoreAsync drives the widget to a requested target, checks the result by
 * capturing again, and commits a "replay". All commits are chained through the shared visitSent
 * task so they reach PipeServiceHost in order, and the Replaying flag stops restore-driven UI
 * changes from being reported as visits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.CompositeControl;

namespace Weldalio.Sdk.ModuleModel.PrisalinPrimary {
    /// Shell-agnostic navigation adaptor: visual truth + native commands only.
    public static class NavigationHooks {
        /// <summary>
        /// At most one pending visit operation. While it is non-null, further QueueVisit calls
        /// merge into it.
        /// </summary>
        private static DispatcherOperation queuedVisit;
        /// <summary>
        /// Tail of the ordered send chain, which each new visit or replay awaits before sending. It
        /// starts completed with true, so a FlushVisitAsync with nothing to send reports success.
        /// </summary>
        private static Task<bool> visitSent = Task.FromResult(true);

        /// <summary>
        /// True while RestoreAsync is driving the UI. During that time visits are neither queued
        /// nor committed, and a second restore is refused.
        /// </summary>
        public static bool Replaying { get; private set; }
        public static string LastRestoreError { get; private set; }

        /// <summary>
        /// Stores the reason in LastRestoreError and logs it as JSON with the request id and both
        /// targets. It returns null so each failure path can simply return its result.
        /// </summary>
        private static NativeTarget RejectRestore(string reason, NativeTarget target,
                                                  string requestId, NativeTarget actual = null) {
            LastRestoreError = reason;
            Logger.Error("[navigation-restore] " + JsonSerializer.Serialize(new {
                requestId,
                reason,
                target,
                actual
            }));
            return null;
        }

        /// <summary>
        /// Depth-first, pre-order walk. The root is always yielded, but a FrameworkElement child
        /// that is not Visible is skipped along with its whole subtree, so hidden or collapsed tabs
        /// never supply navigation keys.
        /// </summary>
        private static IEnumerable<DependencyObject> Descendants(DependencyObject root) {
            yield return root;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++) {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is FrameworkElement element && element.Visibility != Visibility.Visible) {
                    continue;
                }
                foreach (var node in Descendants(child)) {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Empty when there is no product, main widget or selected page object.
        /// </summary>
        private static IEnumerable<DependencyObject> ActiveControls() {
            if (ModuleHost.Product?.MainWidget?.LayoutTab.SelectedItem is DependencyObject page) {
                return Descendants(page);
            }
            return Enumerable.Empty<DependencyObject>();
        }

        /// <summary>
        /// The fallback builds the target from the page's Name, the key of the first tabs control
        /// in the visible tree, and the first non-null key among BlockThirdBar controls. It leaves
        /// Context unset. Returns null when no page is selected.
        /// </summary>
        public static NativeTarget Capture() {
            var page = ModuleHost.Product?.MainWidget?.LayoutTab.SelectedItem as FrameworkElement;
            if (page == null) {
                return null;
            }
            if (page is INativeNavigationPage declaredPage) {
                return declaredPage.CaptureNavigationTarget();
            }
            var controls = ActiveControls().ToArray();
            return new NativeTarget {
                PrimaryPageId = page.Name,                    // existing visual page name; no index
                SecondaryPageId = controls.OfType<INativeNavigationTabs>().FirstOrDefault()?.SelectedNavigationKey,
                TertiaryPageId = controls.OfType<BlockThirdBar>().Select(bar => bar.SelectedNavigationKey).FirstOrDefault(key => key != null)
            };
        }

        public static void QueueVisit() {
            if (!IsManaged || Replaying || queuedVisit != null) {
                return;
            }
            // Loaded priority runs the capture after pending layout work, so it sees the settled
            // tree. The field is cleared first so that changes made during the commit can queue
            // another visit. The Replaying recheck drops the visit if a restore has started in the
            // meantime.
            queuedVisit = Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => {
                queuedVisit = null;
                if (!Replaying) {
                    CommitVisit();
                }
            }));
        }

        /// Capture only if a stable generation still exists, then serialize the known-good send.
        private static void CommitVisit() {
            var target = Capture();
            var generation = PipeServiceHost.Instance.NavigationState?.Generation;
            if (target != null && generation != null) {
                // The generation read at capture time goes along with the send, so SendVisitAsync
                // can skip the send if the generation changes while earlier sends are still
                // pending.
                visitSent = SendVisitAsync(visitSent, target, generation);
            }
        }

        /// <summary>
        /// Waits for every earlier send so the replay lands after them, but their failures do not
        /// block it. Its own failure or exception reaches RestoreAsync.
        /// </summary>
        private static async Task<bool> SendReplayAsync(Task<bool> previous, NativeTarget target, string requestId) {
            try {
                await previous;
            } catch (Exception) {
                // An earlier send's failure was already reported to its own caller.
            }
            return await PipeServiceHost.Instance.CommitNavigationTargetAsync(target, "replay", requestId);
        }

        private static async Task<bool> SendVisitAsync(Task<bool> previous, NativeTarget target, string generation) {
            try {
                await previous;
                // Sends only if the generation still matches the one seen at capture. Example:
                // capture under "g1", then a reconnect to "g2" before the previous send ends; the
                // && short-circuits and false is returned without sending. Any exception,
                // including one from previous, is logged and reported as false.
                return PipeServiceHost.Instance.NavigationState?.Generation == generation
                    && await PipeServiceHost.Instance.CommitNavigationTargetAsync(target, "visit", null);
            } catch (Exception ex) {
                Logger.Error("Navigation snapshot failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Turns a pending queued visit into an immediate commit, or commits the current state when
        /// captureCurrent is true. It then returns the result of the latest send in the chain. With
        /// captureCurrent false and nothing queued, it only waits for sends already in flight.
        /// </summary>
        public static async Task<bool> FlushVisitAsync(bool captureCurrent = true) {
            if (Replaying) {
                return false;
            }
            var hadQueuedVisit = queuedVisit != null;
            queuedVisit?.Abort();
            queuedVisit = null;
            if (hadQueuedVisit || captureCurrent) {
                CommitVisit();
            }
            return await visitSent;
        }

        /// <summary>
        /// Returns the recaptured target on success, or null with LastRestoreError set to a reason
        /// code.
        /// </summary>
        public static async Task<NativeTarget> RestoreAsync(NativeTarget target, string requestId) {
            if (Replaying) {
                return RejectRestore("replay_busy", target, requestId);
            }
            LastRestoreError = null;
            // Set before any navigation so the page changes below are not reported as visits.
            Replaying = true;
            try {
                // A visit queued before the restore is discarded rather than left to run after it.
                queuedVisit?.Abort();
                queuedVisit = null;
                var widget = ModuleHost.Product.MainWidget;
                if (widget.FindWidgetLayoutByName(target.PrimaryPageId) == null) {
                    return RejectRestore("page_missing", target, requestId);
                }
                // Read before navigating, so a generation change during the restore is detected at
                // the end.
                var generation = PipeServiceHost.Instance.NavigationState?.Generation;
                widget.GotoPage(target.PrimaryPageId, null);
                widget.UpdateLayout();
                // Yields to the dispatcher at Loaded priority so the new page's layout and loaded
                // handlers run before its tree is searched.
                await Application.Current.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Loaded);
                if (widget.LayoutTab.SelectedItem is INativeNavigationPage declaredPage) {
                    var failure = await declaredPage.RestoreNavigationContextAsync(target);
                    if (failure != null) {
                        return RejectRestore(failure, target, requestId);
                    }
                } else {
                    if (target.SecondaryPageId != null) {
                        var tabs = ActiveControls().OfType<INativeNavigationTabs>().FirstOrDefault();
                        if (tabs == null) {
                            return RejectRestore("secondary_tabs_missing", target, requestId);
                        }
                        if (!tabs.SelectNavigationKey(target.SecondaryPageId)) {
                            return RejectRestore("secondary_tab_missing", target, requestId);
                        }
                        widget.UpdateLayout();
                    }
                    // Any stops at the first BlockThirdBar that accepts the key; the restore fails
                    // only if no bar does.
                    if (target.TertiaryPageId != null && !ActiveControls().OfType<BlockThirdBar>()
                            .Any(bar => bar.SelectNavigationKey(target.TertiaryPageId))) {
                        return RejectRestore("tertiary_tab_missing", target, requestId);
                    }
                }
                // Lets the tertiary selection settle before the UI is read back.
                await Application.Current.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Loaded);
                if (PipeServiceHost.Instance.NavigationState?.Generation != generation) {
                    return RejectRestore("generation_changed", target, requestId);
                }
                // The selection calls are checked by reading the UI back; every id must match.
                var actual = Capture();
                if (actual == null || actual.PrimaryPageId != target.PrimaryPageId || actual.SecondaryPageId != target.SecondaryPageId
                    || actual.TertiaryPageId != target.TertiaryPageId) {
                    return RejectRestore("target_mismatch", target, requestId, actual);
                }
                // Uses null-propagating comparisons, so a target and capture that both lack a
                // Context count as a match.
                if (actual.Context?.Security?.Market != target.Context?.Security?.Market
                    || actual.Context?.Security?.Code != target.Context?.Security?.Code
                    || actual.Context?.PeriodId != target.Context?.PeriodId) {
                    return RejectRestore("context_mismatch", target, requestId, actual);
                }
                Logger.Info("[navigation-restore] " + JsonSerializer.Serialize(new {
                    requestId,
                    evidence = "target_matched",
                    target = actual
                }));
                // Chained on visitSent like a visit, so the replay follows any send in flight and
                // later visits wait for it.
                var replaySent = SendReplayAsync(visitSent, actual, requestId);
                visitSent = replaySent;
                // Cleared before awaiting the send so new visits can queue while the replay is in
                // flight. The finally block covers every other exit.
                Replaying = false;
                return await replaySent ? actual : RejectRestore("replay_send_failed", target, requestId, actual);
            } catch (Exception ex) {
                Logger.Error("Navigation restore failed: " + ex.Message);
                return RejectRestore("restore_exception", target, requestId);
            } finally {
                Replaying = false;
            }
        }

        public static bool IsManaged => PrimaryModeRuntime.IsPrisalinChild;

        /// Request the shell's reserved escape action. `true` means the event was sent; Prisalin still decides
        /// whether the current UI state can close. The event carries the current navigation generation/revision
        /// so Prisalin can reject it after navigation or reconnect, preventing a stale queued UI event from closing
        /// a different page or mode.
        public static async Task<bool> SendEscapeAsync(CancellationToken? ct = null) {
            if (!IsManaged) {
                return false;
            }
            // Re-enters on the dispatcher thread, because the flush and the capture it performs
            // read UI state.
            if (!Application.Current.Dispatcher.CheckAccess()) {
                return await Application.Current.Dispatcher.InvokeAsync(() => SendEscapeAsync(ct)).Task.Unwrap();
            }
            // Pending visits are committed first so the escape is judged against the current page.
            // A failed flush cancels the escape.
            if (!await FlushVisitAsync()) {
                return false;
            }
            var navigation = PipeServiceHost.Instance.NavigationState;
            if (navigation == null || string.IsNullOrEmpty(navigation.Generation)) {
                Logger.Info("[navigation-escape] not sent: navigation state unavailable");
                return false;
            }
            // EventId is a fresh GUID for each call and appears in the log line below.
            var escape = new NativeEscape {
                Version = 1,
                Generation = navigation.Generation,
                Revision = navigation.Revision,
                EventId = Guid.NewGuid().ToString()
            };
            try {
                var sent = await PipeServiceHost.Instance.SendMessageAsync("notify", "NavigationEscape", escape, ct ?? CancellationToken.None);
                Logger.Info($"[navigation-escape] event={escape.EventId} revision={escape.Revision} sent={sent}");
                return sent;
            } catch (Exception e) {
                Logger.Error("[navigation-escape] send failed: " + e.Message);
                return false;
            }
        }
    }
}
