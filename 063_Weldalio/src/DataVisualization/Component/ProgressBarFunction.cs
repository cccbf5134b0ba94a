/*
 * Overlays a progress bar with a percentage caption, centred on the master chart's plot area,
 * while the DIY arbitrage contract calculation for the chart's current security is still running.
 * RegistComponent hooks the contract manager's calculating and ready events: calculating events
 * for the current security build the bar lazily on the UI dispatcher and update its value, and the
 * ready event collapses it. Chart events keep the bar positioned, and a security change re-reads
 * the calculation status to show or hide a bar that already exists. RemoveComponent detaches the
 * manager handlers again.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Jalsavan.Sdk.DiyArbitrage;

namespace Weldalio.DataVisualization.Component
{
    public class ProgressBarFunction : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Bar, caption and their container grid are created together in TryLoadProgressBar; a null
        /// _gridProgress means the overlay has not been built.
        /// </summary>
        private ProgressBar _progress;
        private TextBlock _tbProgressValue;
        private Grid _gridProgress;

        public bool IsNeedReverseNotify { get; set; }

        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public ComponentType componentType { get; set; } = ComponentType.DiyArbitrageContractCalculateProgress;
        /// <summary>
        /// Must cover the event types handled in OnNotifyCustomizedEvent.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.BaseVisualChanged, EventType.SecurityChanged, EventType.ParameterUpdate };
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public Canvas ParentPanel
        {
            // Resolved on each access; the grid is placed on this canvas, which is why positioning
            // uses Canvas.SetLeft and Canvas.SetTop.
            get { return Containers.MasterChart.GetElementMask().AsCanvas(); }
        }

        protected Rect PlotArea
        {
            get
            {
                return Containers.MasterChart.GetPlotAreaData().GetPlotArea();
            }
        }

        /// <summary>
        /// Starts as BadSecurity so manager events for real securities are ignored until a
        /// SecurityChanged event arrives.
        /// </summary>
        private Security _security = Security.BadSecurity;

        public ProgressBarFunction()
        {
             
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // Requests no quote fields; progress comes from the contract manager instead.
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.SecurityChanged:
                    _security = (e as SecurityChangedArgs).NewSecurity;
                    // Repositions before the visibility check so a bar kept for the new security
                    // sits on the current plot area.
                    LocateProgressBar();
                    SetProgressBarVisible();
                    break;
                case EventType.ParameterUpdate:
                case EventType.BaseVisualChanged:
                    LocateProgressBar();
                    break;
                default:
                    break;
            }
        }

        private void SetProgressBarVisible()
        {
            // Nothing is built here: before the first calculating event there is no bar, and only
            // the calculating handler leads to its creation.
            if (_gridProgress == null)
            {
                return;
            }
            if(_security.Market.IsDiyArbitrageMarket())
            {
                var result = DiyArbitrageContractManager.GetDiyArbitrageCalculateResult(_security);
                // A security still calculating gets its current progress value; anything else,
                // including a non-arbitrage security, falls through to collapse.
                if (result.Status == Jalsavan.Sdk.CalculateStatus.Calculating)
                {
                    TryLoadProgressBar(result.ProgressValue);
                    return;
                }
            }
            _gridProgress.Visibility = Visibility.Collapsed;
        }

        private void TryLoadProgressBar(double value)
        {
            // The build and update are queued on the application's dispatcher, so this method
            // returns before the bar exists or changes.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (_gridProgress == null)
                {
                    _gridProgress = new Grid();
                    _progress = new ProgressBar
                    {
                        Height = 16
                    };

                    _tbProgressValue = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                    };
                    _tbProgressValue.SetForegroundKey(BrushKeys.C5);
                    _tbProgressValue.SetFontSizeKey(FontKeys.Smallest);

                    _gridProgress.Children.Add(_progress);
                    _gridProgress.Children.Add(_tbProgressValue);
                    ParentPanel.Children.Add(_gridProgress);

                    // Positioned right after being added; otherwise it would keep the canvas's
                    // default position until the next layout event.
                    LocateProgressBar();
                }
                // Caps the value, e.g. 104.6 becomes 100 and the caption shows 100%.
                value = Math.Min(100, value);
                _progress.Value = value;
                // The caption rounds to a whole percent, e.g. 42.6 shows 43%.
                _tbProgressValue.Text = $"合约信息加载中，请稍等...{Math.Round(value)}%";
                // Status is read again at dispatch time because the calculation may have finished
                // after this update was queued; in that case the bar stays collapsed.
                if (_security.Market.IsDiyArbitrageMarket() && DiyArbitrageContractManager.GetDiyArbitrageCalculateResult(_security).Status == Jalsavan.Sdk.CalculateStatus.Calculating)
                {
                    _gridProgress.Visibility = Visibility.Visible;
                }
                else
                {
                    _gridProgress.Visibility = Visibility.Collapsed;
                }
            });
        }

        private void LocateProgressBar()
        {
            // Only arbitrage securities have a bar to place.
            if (_security == null || !_security.Market.IsDiyArbitrageMarket())
            {
                return;
            }
            // Before the overlay is built there is nothing to move.
            if (_progress != null && _gridProgress != null)
            {
                var targetWidth = 280d;
                var minWidth = 150d;
                // Width is half the plot width bounded to 150..280: plot width 1000 gives 280, 400
                // gives 200, 200 gives 150.
                if ((PlotArea.Width / 2) < targetWidth)
                {
                    targetWidth = Math.Max(minWidth, PlotArea.Width / 2);
                }
                _progress.Width = targetWidth;
                // Centres horizontally: for plot X 0 and width 400, the 200-wide bar starts at 0 +
                // 200 - 100 = 100.
                Canvas.SetLeft(_gridProgress, PlotArea.X + (PlotArea.Width / 2) - _progress.Width / 2);
                // The vertical offset centres the bar on the plot area's height.
                Canvas.SetTop(_gridProgress, PlotArea.Y + (PlotArea.Height / 2) - _progress.Height / 2);
            }
        }

        private void RemoveProgress()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (_progress != null)
                {
                    ParentPanel.Children.Remove(_gridProgress);
                    // Clearing the field lets the next TryLoadProgressBar build a fresh grid.
                    _gridProgress = null;
                }
            });
        }

        public void RegistComponent()
        {
            // Both handlers ignore events for any security other than the current one.
            DiyArbitrageContractManager.DiyArbitrageDataCalculating += DiyArbitrageManager_DiyArbitrageDataCalculating;
            DiyArbitrageContractManager.DiyArbitrageDataReady += DiyArbitrageManager_DiyArbitrageDataReady;
        }

        public void RemoveComponent()
        {
            // Detaches the same two handlers; without this, manager events would keep reaching
            // this instance after it leaves the chart.
            DiyArbitrageContractManager.DiyArbitrageDataCalculating -= DiyArbitrageManager_DiyArbitrageDataCalculating;
            DiyArbitrageContractManager.DiyArbitrageDataReady -= DiyArbitrageManager_DiyArbitrageDataReady;
        }

        private void DiyArbitrageManager_DiyArbitrageDataCalculating(Security security, double value)
        {
            // Compared with Security's != operator; events for other securities are dropped.
            if (_security != security)
            {
                return;
            }

            // Only updates while the manager still reports Calculating.
            if (DiyArbitrageContractManager.GetDiyArbitrageCalculateResult(_security).Status == Jalsavan.Sdk.CalculateStatus.Calculating)
            {
                TryLoadProgressBar(value);
            }
        }

        private void DiyArbitrageManager_DiyArbitrageDataReady(Security security)
        {
            if (_security != security)
            {
                return;
            }
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The grid is collapsed, not removed, so a later calculation for this security
                // reuses it.
                if (_gridProgress != null)
                {
                    _gridProgress.Visibility = Visibility.Collapsed;
                }
            });
        }
    }
}
