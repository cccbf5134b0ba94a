/*
 * Shows a delayed tooltip or chart popup while the mouse rests over the security name cell of a
 * security grid. Each mouse move runs HandleToolTipVisibilityAsync, which replaces the shared
 * cancellation token source and checks the hovered cell. It then waits 200 ms on a background task
 * and dispatches ShowToolTipInternal to the UI thread. Mouse leave, mouse up and every failed
 * check go through HideToolTip, which cancels the current source and closes both the tooltip and
 * the mini trend popup. The token source, guarded by _tooltipLock, is the shared state that lets
 * each newer event void any show still pending.
 */
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using BusinessMsdPopupManager = Weldalio.Common.FuturePro.SmallWindowPopupManager;
using MiniTrendWindowPopupManager = Weldalio.CompositeControl.MiniTrendWindowPopupManager;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Provides tooltip functionality for securities in a paint grid component.
    /// Handles mouse events and displays tooltips with security information when hovering over cells.
    /// </summary>
    internal class ToolTipFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister, IDisposable
    {
        public PaintGridComponentType ComponentType => PaintGridComponentType.SecurityGrid;

        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Containers { get; set; }

        public List<PaintGridEventType> NeededEvents { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }
        public bool IsNeedReverseNotify { get; set; }
        public event GridNotifyHostEventHandler NotifyHostEvent;

        private ToolTip _toolTip;
        private CancellationTokenSource _tooltipCancellationTokenSource;
        private readonly object _tooltipLock = new object();
        private const int ToolTipDelayMs = 200;

        public ToolTipFunction()
        {
            // OnNotifyCustomizedEvent acts on these three event types and ignores any other.
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.MouseMoveType);
            NeededEvents.Add(PaintGridEventType.MouseLeaveType);
            NeededEvents.Add(PaintGridEventType.MouseUpType);
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            switch (type)
            {
                case PaintGridEventType.MouseMoveType:
                    // Fire and forget: the returned task is discarded, and
                    // HandleToolTipVisibilityAsync catches its own exceptions.
                    _ = HandleToolTipVisibilityAsync(e);
                    break;
                case PaintGridEventType.MouseLeaveType:
                case PaintGridEventType.MouseUpType:
                    HideToolTip(); // Hide tooltip on mouse leave or up event
                    break;
            }
        }

        public void RemoveComponent()
        {
            // No specific removal logic needed for tooltip, but can be extended if required.
        }

        /// <summary>
        /// Handles the visibility logic for the tooltip based on mouse movement.
        /// Uses cancellation tokens to cancel previous tooltip requests when new mouse movements occur.
        /// </summary>
        private async Task HandleToolTipVisibilityAsync(DataGridBaseEventArgs args)
        {
            try
            {
                // Cancel any existing tooltip operations
                lock (_tooltipLock)
                {
                    // Cancelling before disposing lets a delay started by the previous move stop,
                    // so only the newest move can open a tooltip.
                    _tooltipCancellationTokenSource?.Cancel();
                    _tooltipCancellationTokenSource?.Dispose();
                    _tooltipCancellationTokenSource = new CancellationTokenSource();
                }

                // Any argument that is not a MouseMoveArgs, or has a null or bad security or no
                // cell dictionary, hides the tooltip.
                if (!(args is MouseMoveArgs mouseMoveArgs) || 
                    Security.IsNullOrBad(mouseMoveArgs.SelectedSecurity) || 
                    mouseMoveArgs.CurrentSecCellModelDic == null)
                {
                    HideToolTip();
                    return;
                }

                // When the grid does not show the security name column, there is no cell to hover,
                // so nothing is shown.
                if (!DataProvider.HeaderOrderedColumns.Contains(QuoteFields.security_name))
                {
                    HideToolTip();
                    return;
                }

                Point mousePosition = mouseMoveArgs.MousePoint;

                // Only the security name cell of the hovered row triggers a tooltip; a row without
                // that entry hides it.
                if (mouseMoveArgs.CurrentSecCellModelDic.TryGetValue(QuoteFields.security_name.FieldID, out IPaintGridCellModel cellDataModel))
                {
                    // Check mouse position
                    if (mousePosition.X < cellDataModel.CurrentCellRect.X ||
                        mousePosition.X > cellDataModel.CurrentCellRect.X + cellDataModel.CurrentCellRect.Width)
                    {
                        // Only X is tested, with inclusive bounds: for a cell at X=100 with width
                        // 80, positions 100 through 180 keep going and 181 hides.
                        HideToolTip();
                        return;
                    }

                    Security security = mouseMoveArgs.SelectedSecurity;

                    if (Security.IsNullOrBad(security))
                    {
                        HideToolTip();
                        return;
                    }

                    // Start/restart delayed tooltip display
                    var cancellationToken = _tooltipCancellationTokenSource.Token;
                    // Passing the token to Task.Run means a move cancelled before the task starts
                    // never runs the delay at all.
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            // Wait for the delay period
                            await Task.Delay(ToolTipDelayMs, cancellationToken);

                            // Check if cancelled during delay
                            if (cancellationToken.IsCancellationRequested)
                                return;

                            // Show the actual tooltip on UI thread
                            var dispatcher = Application.Current?.Dispatcher;
                            // Cancellation is checked again on the UI thread, because a hide can
                            // arrive between the end of the delay and this callback running.
                            dispatcher?.InvokeAsync(() =>
                            {
                                if (!cancellationToken.IsCancellationRequested)
                                {
                                    ShowToolTipInternal(security, cellDataModel);
                                }
                            }, DispatcherPriority.Background, cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            // Operation was cancelled, ignore
                        }
                        catch (Exception ex)
                        {
                            APMLogger.AddQuoteExceptionAndLocal(ex, "HandleToolTipVisibilityAsync.DelayedShow");
                        }
                    }, cancellationToken);
                }
                else
                {
                    HideToolTip();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the checks hides the tooltip and is logged instead of reaching
                // the event caller.
                HideToolTip();
                APMLogger.AddQuoteExceptionAndLocal(ex, "ShowToolTip");
            }
        }

        /// <summary>
        /// Shows the tooltip with security information at the specified cell location.
        /// This method handles asynchronous tooltip content retrieval including contract information.
        /// </summary>
        private async void ShowToolTipInternal(Security security, dynamic cellDataModel)
        {
            try
            {
                // The cell model arrives as dynamic, so DisplayText and CurrentCellRect are
                // resolved at run time.
                dynamic cellData = cellDataModel;
                dynamic displayText = cellData?.DisplayText;
                var cellRect = cellData?.CurrentCellRect;

                if (cellRect == null)
                {
                    return;
                }

                // The placement rectangle starts at the cell's horizontal center: a cell at X=100
                // with width 80 gives a left edge of 140 and keeps the cell's width and height.
                Rect targetRect = new Rect(cellRect.X + cellRect.Width / 2, cellRect.Y, cellRect.Width, cellRect.Height);

                if (SecurityGrid is null) return;

                if (_toolTip == null)
                {
                    // Created on first show and reused on later shows; Dispose sets it back to
                    // null.
                    _toolTip = new ToolTip();
                    _toolTip.Placement = PlacementMode.Bottom;
                }

                // The grid config chooses between a chart popup and a plain tooltip.
                var config = (SecurityGrid as IPaintGridBusinessConfig).CurrentSecurityGridConfig;
                bool useQuoteChartPopUp = false;
                if (config.IsFromFuturesSmallWindow)
                {
                    // If the stored value does not parse as a bool, useQuoteChartPopUp stays false
                    // and the plain tooltip is used.
                    bool.TryParse(SmallWindowConfig.Instance.GetValue(ConfigureKeys.WatchListPopup), out useQuoteChartPopUp);
                }
                else
                {
                    useQuoteChartPopUp = (instance.GetValue("quotation_set/general/show_chart_popup") == "true");
                }

                if (useQuoteChartPopUp && DataProvider.HeadersDrawArea.TryGetValue(QuoteFields.security_name, out Rect headerRect))
                {
                    // Moves the header rectangle down to the hovered row, minus 5 pixels: row
                    // index 2 with RowHeight 20 gives an offset of 55. A security missing from
                    // DisplayedDataOrder gives index -1, so the offset is -5.
                    headerRect.Offset(0, (DataProvider.DisplayedDataOrder.IndexOf(security) + 1) * DataProvider.RowHeight - 5);
                    if (config.IsFromFuturesSmallWindow)
                    {
                        // The small window popup takes the security, grid and parent window, and
                        // does not use headerRect.
                        BusinessMsdPopupManager.Instance.ShowPopup(
                            security,
                            SecurityGrid as FrameworkElement,
                            (SecurityGrid as Widget).ParentWindow);
                    }
                    else
                    {
                        MiniTrendWindowPopupManager.Instance.ShowPopUpWindow(
                            security,
                            SecurityGrid as FrameworkElement,
                            MiniTrendWindowPopupManager.PopupStyle.Quotation,
                            headerRect);
                    }
                    // Closes the plain tooltip so that only the popup is visible.
                    _toolTip.IsOpen = false;
                    return;
                }

                _toolTip.PlacementTarget = SecurityGrid as Widget;
                _toolTip.PlacementRectangle = targetRect;
                CancellationToken showToken;
                lock (_tooltipLock)
                {
                    // The token is read under the lock. If the source is null, as after Dispose,
                    // an already cancelled token is used so the show is skipped.
                    showToken = _tooltipCancellationTokenSource?.Token ?? new CancellationToken(true);
                }
                _toolTip.Content = await GetToolTipContent(security, displayText);
                // Fetching content can take time, so a hide or newer move during the await stops
                // the tooltip from opening with stale content.
                if (showToken.IsCancellationRequested)
                {
                    return;
                }
                _toolTip.IsOpen = true;

            }
            catch (Exception ex)
            {
                HideToolTip();
                APMLogger.AddQuoteExceptionAndLocal(ex, "ShowToolTipInternal");
            }
        }

        /// <summary>
        /// Hides the current tooltip if it is visible.
        /// Also cancels any pending tooltip display operations.
        /// </summary>
        private void HideToolTip()
        {
            lock (_tooltipLock)
            {
                // Only cancels here; the source is disposed by the next mouse move or by Dispose.
                _tooltipCancellationTokenSource?.Cancel();
            }

            if (_toolTip?.IsOpen == true)
            {
                _toolTip.IsOpen = false;
            }
            // The mini trend popup is closed on every hide, whether or not it was opened by this
            // component.
            MiniTrendWindowPopupManager.Instance.ClosePopup();
        }

        private async Task<string> GetToolTipContent(Security security, string securityName)
        {
            // DIY arbitrage securities get their text from an asynchronous contract lookup; all
            // others show the cell's display text.
            if (security.Market.IsDiyArbitrageMarket())
            {
                return await Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.GetInFixShowTip(security);
            }
           else
            {
                return securityName;
            }
        }

        /// <summary>
        /// Cleans up resources used by the tooltip function.
        /// </summary>
        public void Dispose()
        {
            // Hiding first cancels any pending show before the tooltip reference and token source
            // are dropped.
            HideToolTip();
            _toolTip = null;
            lock (_tooltipLock)
            {
                _tooltipCancellationTokenSource?.Cancel();
                _tooltipCancellationTokenSource?.Dispose();
                // A null source makes a later ShowToolTipInternal use a cancelled token, and
                // HandleToolTipVisibilityAsync creates a fresh one.
                _tooltipCancellationTokenSource = null;
            }
        }
    }
}
