/*
 * Watches the ScrollViewer inside a ListBox and reports the on-screen row range through a bound
 * command. Scroll events and forced requests are merged into one pending dispatcher operation run
 * at Loaded priority. That operation computes the range from the scroll offset, viewport and
 * average row height. It executes the command only when the range differs from the last one or a
 * report was forced. The ScrollViewer is looked up when the ListBox loads, and the handlers and
 * the pending operation are removed on detach.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Weldalio.Sdk;

namespace Weldalio.Widgets.FutureSecurityList
{
    /// <summary>
    /// Reports the first and last visible row indices of the attached ListBox to
    /// ReportIndicesCommand as an int[2], recomputed after scrolling or viewport resizing.
    /// </summary>
    public class VisibilityReporterBehavior : Behavior<ListBox>
    {
        /// <summary>
        /// Default is null; while it is null, every report is skipped.
        /// </summary>
        public static readonly DependencyProperty ReportIndicesCommandProperty =
            DependencyProperty.Register("ReportIndicesCommand", typeof(ICommand), typeof(VisibilityReporterBehavior), new PropertyMetadata(null));

        public ICommand ReportIndicesCommand
        {
            get { return (ICommand)GetValue(ReportIndicesCommandProperty); }
            set { SetValue(ReportIndicesCommandProperty, value); }
        }
        /// <summary>
        /// Subscribing to Loaded covers a ListBox that is not loaded yet; an already loaded one is
        /// attached at once because its Loaded event has already passed.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            var listBox = (FrameworkElement)AssociatedObject;
            listBox.Loaded += ListBox_Loaded;
            if (listBox.IsLoaded)
            {
                AttachScrollViewer();
            }
        }

        /// <summary>
        /// Removes both handlers and aborts a queued report so no report runs after detaching.
        /// </summary>
        protected override void OnDetaching()
        {
            var listBox = (FrameworkElement)AssociatedObject;
            listBox.Loaded -= ListBox_Loaded;
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
            if (_filterOperation != null && _filterOperation.Status == System.Windows.Threading.DispatcherOperationStatus.Pending)
            {
                _filterOperation.Abort();
            }
            base.OnDetaching();
        }

        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            AttachScrollViewer();
        }

        private void AttachScrollViewer()
        {
            // If no ScrollViewer is found, the field stays null and reports are skipped until a
            // later Loaded finds one.
            _scrollViewer = AssociatedObject.GetFirstVisualChild<ScrollViewer>();
            if (_scrollViewer != null)
            {
                // Removing before adding keeps a single subscription when Loaded fires again or
                // when OnAttached and Loaded both attach.
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }
        private System.Windows.Threading.DispatcherOperation _filterOperation;
        private System.Windows.Controls.ScrollViewer _scrollViewer;
        /// <summary>
        /// -1 means no range has been reported yet, so the first computed range, which starts at 0
        /// or above, always differs.
        /// </summary>
        private int _visibleStartIndex = -1;
        private int _visibleEndIndex = -1;
        /// <summary>
        /// Set by ForceReportIndices and cleared when the range-update branch of ReportIndices
        /// runs.
        /// </summary>
        private bool _isForceUpdate = false;
        /// <summary>
        /// Merges requests: a still-pending report is aborted and a new one is queued at Loaded
        /// priority, so a burst of scroll events leads to one ReportIndices run.
        /// </summary>
        private void Onfilter()
        {
            if (_filterOperation != null && _filterOperation.Status == System.Windows.Threading.DispatcherOperationStatus.Pending)
            {
                _filterOperation.Abort();
            }
            _filterOperation = this.Dispatcher.BeginInvoke(new Action(() =>
                ReportIndices()),
                System.Windows.Threading.DispatcherPriority.Loaded);
        }
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only vertical scrolling or a viewport height change triggers a report; horizontal
            // scrolling and extent-only changes do not.
            if (e.VerticalChange != 0 || e.ViewportHeightChange != 0)
            {
                Onfilter();
            }
        }
        /// <summary>
        /// Sets the force flag and queues a report, which then executes even when the range has not
        /// changed.
        /// </summary>
        public void ForceReportIndices()
        {
            Weldalio.Util.LogHelper.Quote.LogWhenInnerUser(
                $"[VisibilityReporterBehavior] ForceReportIndices: ItemCount={AssociatedObject.Items.Count}, _scrollViewer={(AssociatedObject != null ? "checking" : "null")}");
            _isForceUpdate = true;
            Onfilter();
        }
        private void ReportIndices()
        {
            Weldalio.Util.LogHelper.Quote.LogWhenInnerUser(
                $"[VisibilityReporterBehavior] ReportIndices ENTRY: ItemCount={AssociatedObject.Items.Count}, _scrollViewer={(_scrollViewer != null ? "found" : "null")}, Command={ReportIndicesCommand != null}");
            
            // Nothing is reported without a command, rows or a ScrollViewer; a pending force flag
            // stays set for the next run.
            if (ReportIndicesCommand == null || AssociatedObject.Items.Count == 0 || _scrollViewer == null)
            {
                Weldalio.Util.LogHelper.Quote.LogWhenInnerUser(
                    $"[VisibilityReporterBehavior] ReportIndices SKIP: CommandNull={ReportIndicesCommand == null}, ItemsEmpty={AssociatedObject.Items.Count == 0}, ScrollViewerNull={_scrollViewer == null}");
                return;
            }

            int totalItems = AssociatedObject.Items.Count;
            // 55 is used only when the extent is zero. Otherwise the row height is the extent
            // divided by the item count, in whatever unit offset and extent share.
            double itemHeight = 55.0;
            double offset = _scrollViewer.VerticalOffset;
            double viewportH = _scrollViewer.ViewportHeight;
            double extentH = _scrollViewer.ExtentHeight;

            if (extentH > 0 && totalItems > 0)
            {
                itemHeight = extentH / totalItems;
            }

            // Example: extent 5500 over 100 items gives 55. Offset 120 and viewport 275 give
            // firstExact 2.18 and lastExact 7.18, so rows 2 through 7 are reported; row 7 counts
            // because 0.18 of it shows.
            double firstExact = offset / itemHeight;
            double lastExact = (offset + viewportH) / itemHeight;

            // The 0.1 row tolerance counts a row at either end as visible once more than a tenth of
            // it shows, so a partly shown row is still loaded and rounding noise does not shift the
            // range.
            int firstVisible = Math.Max(0, (int)Math.Floor(firstExact + 0.1));
            // The minus one turns the exclusive end row into an inclusive index, and Math.Min
            // keeps it inside the list.
            int lastVisible = Math.Min(totalItems - 1, (int)Math.Ceiling(lastExact - 0.1) - 1);

            // The stored range and force flag are updated before CanExecute, so a refused command
            // is not retried until the range changes or a report is forced again.
            if (firstVisible >= 0 && (_isForceUpdate || _visibleStartIndex != firstVisible || _visibleEndIndex != lastVisible))
            {
                _visibleStartIndex = firstVisible;
                _visibleEndIndex = lastVisible;
                _isForceUpdate = false;

                var param = new int[] { firstVisible, lastVisible };
                Weldalio.Util.LogHelper.Quote.LogWhenInnerUser($"[VisibilityReporterBehavior] ReportIndices EXECUTE: firstVisible={firstVisible}, lastVisible={lastVisible}, extentHeight={extentH}, viewportHeight={viewportH}");
                if (ReportIndicesCommand.CanExecute(param))
                {
                    ReportIndicesCommand.Execute(param);
                }
            }
            else
            {
                Weldalio.Util.LogHelper.Quote.LogWhenInnerUser($"[VisibilityReporterBehavior] ReportIndices SKIP CONDITION: firstVisible={firstVisible}, _isForceUpdate={_isForceUpdate}, _visibleStartIndex={_visibleStartIndex}, _visibleEndIndex={_visibleEndIndex}");
            }
        }
    }
}
