/*
 * A popup that lists option strategies in basic, medium and advanced groups, wrapping each one in
 * a selection model, and raises OptionStrategyChangedEvent when a clicked row holds a different
 * strategy than the current one. The constructor fills the three bound lists and a combined list,
 * and the combined list is used to highlight the current strategy each time the popup opens.
 * Hovering a row shows a tip popup to its right after a 200 ms delay, and any earlier pending show
 * is cancelled. The tip moves above its row when it would pass the bottom of the work area.
 * Clicking a row or closing the popup also closes the tip, and Dispose cancels a pending show.
 */
using Product.FuturePro.OptionPage;
using Weldalio.Interface;
using Weldalio.UI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 合约策略选择弹窗
    /// </summary>
    public partial class OptionStrategyPopup : Popup, IDisposable
    {
        /// <summary>
        /// 合约策略切换事件
        /// </summary>
        public event Action<OptionStrategy>? OptionStrategyChangedEvent;
        /// <summary>
        /// 鼠标停留 合约查看更多策略详细信息
        /// </summary>
        private OptionStrategyInfoPop? _popup;
        /// <summary>
        /// 选中的合约策略
        /// </summary>
        public OptionStrategy SelectedStrategy
        {
            get => _selectedStrategy;
            set
            {
                // Assigning the strategy that is already selected raises no event, so clicking the
                // highlighted row only closes the popup.
                if (_selectedStrategy != value)
                {
                    _selectedStrategy = value;
                    OnOptionStrategyChanged();
                }
            }
        }

        /// <summary>
        /// Defaults to the first basic strategy. First() throws when that list is empty, so the
        /// manager must supply at least one basic strategy before this popup is constructed.
        /// </summary>
        private OptionStrategy _selectedStrategy = OptionStrategyManage.Instance.ListBasicStrategies.First();

        /// <summary>
        /// 在Dispose中调用
        /// </summary>
        private CancellationTokenSource _cancellationToken = new CancellationTokenSource();

        /// <summary>
        /// 延时调用时间
        /// </summary>
        private readonly int _delayShowTime = 200;

        #region 合约策略
        /// <summary>
        /// Holds the same model instances as the three group lists, so one pass over it can set or
        /// clear the highlight across every group.
        /// </summary>
        private ObservableCollection<OptionStrategyModel> _allStrategies = new ObservableCollection<OptionStrategyModel>();
        /// <summary>
        /// 合约策略
        /// </summary>
        public ObservableCollection<OptionStrategyModel> ListBasicStrategies = new ObservableCollection<OptionStrategyModel>();
        /// <summary>
        /// 合约策略
        /// </summary>
        public ObservableCollection<OptionStrategyModel> ListMediumStrategies = new ObservableCollection<OptionStrategyModel>();
        /// <summary>
        /// 合约策略
        /// </summary>
        public ObservableCollection<OptionStrategyModel> ListAdvancedStrategies = new ObservableCollection<OptionStrategyModel>();
        #endregion

        public OptionStrategyPopup()
        {
            InitializeComponent();

            // Each strategy gets a single model that is reached through both its group list and
            // _allStrategies. A flag set through either list is therefore seen through the other.
            foreach (var item in OptionStrategyManage.Instance.ListBasicStrategies)
            {
                OptionStrategyModel optionStrategyModel = new OptionStrategyModel
                {
                    OptionStrategy = item
                };
                ListBasicStrategies.Add(optionStrategyModel);
                _allStrategies.Add(optionStrategyModel);
            }

            foreach (var item in OptionStrategyManage.Instance.ListMediumStrategies)
            {
                OptionStrategyModel optionStrategyModel = new OptionStrategyModel
                {
                    OptionStrategy = item
                };
                ListMediumStrategies.Add(optionStrategyModel);
                _allStrategies.Add(optionStrategyModel);
            }

            foreach (var item in OptionStrategyManage.Instance.ListAdvancedStrategies)
            {
                OptionStrategyModel optionStrategyModel = new OptionStrategyModel
                {
                    OptionStrategy = item
                };
                ListAdvancedStrategies.Add(optionStrategyModel);
                _allStrategies.Add(optionStrategyModel);
            }

            BasicOptionStrategyCtl.ItemsSource = ListBasicStrategies;
            MediumOptionStrategyCtl.ItemsSource = ListMediumStrategies;
            AdvancedOptionStrategyCtl.ItemsSource = ListAdvancedStrategies;

            // Opened brings the row highlights in line with SelectedStrategy, and Closed hides the
            // hover tip so it does not outlive the list.
            Opened += OptionStrategyPopup_Opened;
            Closed += OptionStrategyPopup_Closed;
        }

        private void OnOptionStrategyChanged()
        {
            OptionStrategyChangedEvent?.Invoke(_selectedStrategy);
        }

        /// <summary>
        /// Every model whose strategy equals the argument is marked and all others are cleared. A
        /// strategy found in no group leaves no row highlighted.
        /// </summary>
        private void SetOptionStrategySelection(OptionStrategy strategy)
        {
            foreach (var item in _allStrategies)
            {
                if (item.OptionStrategy == strategy)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
        }
        private void OptionStrategyPopup_Closed(object? sender, EventArgs e)
        {
            if (_popup != null)
            {
                _popup.IsOpen = false;
            }
        }

        private void OptionStrategyPopup_Opened(object? sender, EventArgs e)
        {
            // The SelectedStrategy setter never touches the models, so this call on open is what
            // moves the highlight.
            SetOptionStrategySelection(_selectedStrategy);
        }

        /// <summary>
        /// 鼠标进入 合约策略选择模块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionStrategyBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            // Rows carry their OptionStrategy in Tag. A sender without one is ignored and shows no
            // tip.
            if (sender is Border border &&
                    border.Tag is OptionStrategy strategy)
            {
                // DIY rows get no tip, and a tip still open from a previously hovered row is
                // closed.
                if (strategy.StrategyType == OptionStrategyType.DIY)
                {
                    if (_popup is not null)
                    {
                        _popup.IsOpen = false;
                    }
                    return;
                }

                // 提示框 鼠标悬停合约策略
                if (_popup == null)
                {
                    // The tip is created once and reused, so its Opened handler is attached only
                    // once.
                    _popup = new OptionStrategyInfoPop();
                    _popup.Opened += OptionStrategyInfoPop_Opened;
                }

                // Closing first means the later IsOpen = true raises Opened again, which
                // recomputes the vertical placement for the newly hovered row.
                _popup.IsOpen = false;
                _popup.Placement = PlacementMode.Right;
                _popup.PlacementTarget = border;
                _popup.StrategyName = strategy.StrategyName;
                _popup.ThemeColor = ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "White" : "Dark";

                if (this._delayShowTime > 0)
                {
                    // Cancelling the previous token stops a delayed show that has not yet run. For
                    // example, when the pointer crosses three rows within 200 ms, only the last
                    // row's tip opens.
                    _cancellationToken.Cancel();
                    _cancellationToken = new();

                    Task.Delay(this._delayShowTime).ContinueWith(task =>
                    {
                        // The continuation runs on a pool thread, so opening the popup is
                        // marshalled to the UI thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            _popup.IsOpen = true;
                        });
                    }, _cancellationToken.Token);
                }
                else
                {
                    _popup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// 图标提示框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionStrategyInfoPop_Opened(object? sender, EventArgs e)
        {
            if (_popup is not null)
            {
                // Screen Y of the tip's bottom if it were aligned with the row's top; at or past
                // the work area's bottom edge it would run off the screen.
                Point targetTop = _popup.PlacementTarget.PointToScreen(new Point(0, 0));
                // PointToScreen gives device pixels; converting them to device-independent units
                // makes them comparable with SystemParameters.WorkArea.
                PresentationSource? source = PresentationSource.FromVisual(_popup.PlacementTarget);
                if (source?.CompositionTarget != null)
                {
                    targetTop = source.CompositionTarget.TransformFromDevice.Transform(targetTop);
                }
                double y = targetTop.Y +
                                _popup.Child.RenderSize.Height;

                double screenHeight = SystemParameters.WorkArea.Bottom;

                // 折叠状态区分屏幕上下浮动
                if (y >= screenHeight)
                {
                    // Aligns the tip's bottom with the row's bottom and shows the lower arrow.
                    // Example: a 150-high tip over a 30-high row gets an offset of -120.
                    _popup.VerticalOffset = -_popup.Child.RenderSize.Height + _popup.PlacementTarget.RenderSize.Height;
                    _popup.BottomPath.Visibility = Visibility.Visible;
                    _popup.TopPath.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _popup.VerticalOffset = 0;
                    _popup.BottomPath.Visibility = Visibility.Collapsed;
                    _popup.TopPath.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 合约策略按钮行事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionStrategyBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border &&
                border.Tag is OptionStrategy strategy)
            {
                SelectedStrategy = strategy;
            }

            // The popup closes even when the sender carries no strategy.
            this.IsOpen = false;
            if (_popup != null)
            {
                _popup.IsOpen = false;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Cancels a pending delayed show before releasing the token source.
            _cancellationToken.Cancel();
            _cancellationToken.Dispose();
        }
    }
}
