/*
 * A bordered tag that shows buy or sell for one option leg, with an icon for flipping the
 * direction and a "删除订单" label that appears only while the pointer is over the tag. SetVisible
 * builds the child panel on its first call, and every call lays it out again from IsCall, IsBuy
 * and Top. Call legs are left-aligned with the label last, and put legs are right-aligned with the
 * label first; buy is shown in red and sell in green. Clicking the icon or the label only raises
 * OnTradeDirectionChangedEvent or OnCancelTradeControl with this control as argument. The control
 * never changes IsBuy itself. The grid, container, data provider and reverse-cell properties are
 * only stored here.
 */
using Product.FuturePro.OptionPage;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 合约组合策略产生的交易指令标识
    /// </summary>
    public class OptionTradeSecurityCtl : Border
    {
        private Panel? _panel;
        private TextBlock? _textBlock;
        private WeldalioIcon? _iconChange;
        private Label? _deleteLabel;

        /// <summary>
        /// Defaults to true. The icon's IsEnabled is bound to this property in SetVisible.
        /// </summary>
        public static readonly DependencyProperty IsEnableChangeDirectionProperty = DependencyProperty.Register(
            nameof(IsEnableChangeDirection), typeof(bool), typeof(OptionTradeSecurityCtl), new PropertyMetadata(true));

        private Security? _security;

        private IPaintGridCellModel? _reverseTradeCellModel = null;

        public IPaintGridCellModel? ReverseTradeCellModel
        {
            get => _reverseTradeCellModel;
            set => _reverseTradeCellModel = value;
        }

        #region 属性
        /// <summary>
        /// 合约列表模型
        /// </summary>
        public ISecurityGrid? SecurityGrid { get; set; }
        /// <summary>
        /// 合约列表容器
        /// </summary>
        public IPaintGridContainer? Container { get; set; }
        /// <summary>
        /// 合约列表数据
        /// </summary>
        public IPaintGridOuterDataProvider? DataProvider { get; set; }
        /// <summary>
        /// 合约标识为认沽或认购
        /// </summary>
        public bool IsCall
        {
            get => this._isCall;
            set => this._isCall = value;
        }
        /// <summary>
        /// 合约标识为买入/卖出
        /// </summary>
        public bool IsBuy
        {
            get => this._isBuy;
            set => this._isBuy = value;
        }
        /// <summary>
        /// 此控件关联的合约
        /// </summary>
        public Security Security
        {
            get => this._security;
            set => this._security = value;
        }
        /// <summary>
        /// 提示买卖指令上下偏移位置
        /// </summary>
        public double Top { get; set; }
        /// <summary>
        /// 当图标允许点击状态
        /// </summary>
        public bool IsEnableChangeDirection
        {
            get => (bool)GetValue(IsEnableChangeDirectionProperty);
            set => SetValue(IsEnableChangeDirectionProperty, value);
        }

        #endregion 属性

        #region tradeexcute 用到的事件
        /// <summary>
        /// 发生交易委托方向变化时触发该事件
        /// </summary>
        public event Func<OptionTradeSecurityCtl, Task>? OnTradeDirectionChangedEvent;
        /// <summary>
        /// 删除交易委托时触发该事件
        /// </summary>
        public event Func<OptionTradeSecurityCtl, Task>? OnCancelTradeControl;
        #endregion tradeexcute 用到的事件

        /// <summary>
        /// 是否买入
        /// </summary>
        private bool _isBuy = true;
        /// <summary>
        /// 是否是认购期权
        /// </summary>
        private bool _isCall = true;



        /// <summary>
        /// No child is built here. Until SetVisible runs, the border is empty and the handlers that
        /// use _deleteLabel are not attached.
        /// </summary>
        public OptionTradeSecurityCtl()
        {

            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Top;

            this.BorderThickness = new Thickness(1);
        }
        /// <summary>
        /// 设置控件可见并布局构建各子控件
        /// </summary>
        public void SetVisible()
        {
            // The children and handlers are created only on the first call. Later calls reuse
            // them, so each handler is attached once.
            if (_panel == null)
            {
                _panel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left
                };

                #region Icon修改买卖方向
                // C5 is used for both the normal and hover fill. The mouse enter and leave
                // handlers swap both fills between C5 and C4.
                _iconChange = new WeldalioIcon("GeometryGroup.BordChange", BrushKeys.C5, BrushKeys.C5)
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(-2, -4, 4, 0)
                };
                // Source = this binds the icon to this control's property. A disabled WPF element
                // receives no mouse input, so the icon cannot raise the direction event while this
                // property is false.
                _iconChange.SetBinding(IsEnabledProperty, new Binding("IsEnableChangeDirection") { Source = this });
                _iconChange.MouseUp += _iconChange_MouseUp;
                _iconChange.MouseEnter += _iconChange_MouseEnter;
                _iconChange.MouseLeave += _iconChange_MouseLeave;
                #endregion Icon修改买卖方向 结束

                #region 买/卖提示文本
                _textBlock = new TextBlock
                {
                    FontSize = 12,
                    Height = 20,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(4, 1, 0, 0)
                };
                _textBlock.SetForegroundKey(BrushKeys.C1);
                #endregion 买/卖提示文本 结束

                #region 删除交易指令提示文本
                _deleteLabel = new Label
                {
                    Content = "删除订单",
                    FontSize = 12,
                    Height = 26,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Padding = new Thickness(4, 0, 4, 0),
                    Margin = new Thickness(0, 0, 0, 0)
                };
                _deleteLabel.VerticalAlignment = VerticalAlignment.Center;
                _deleteLabel.SetForegroundKey(BrushKeys.C1);
                _deleteLabel.SetBackgroundKey(BrushKeys.F4);
                _deleteLabel.MouseUp += _deleteBlock_MouseUp;
                _deleteLabel.MouseEnter += _deleteBlock_MouseEnter;
                _deleteLabel.MouseLeave += _deleteBlock_MouseLeave;
                #endregion 删除交易指令提示文本 结束

                // This starting order is rearranged below depending on the side of the leg.
                _panel.Children.Add(_textBlock);
                _panel.Children.Add(_iconChange);
                _panel.Children.Add(_deleteLabel);

                this.MouseEnter += OptionTradeSecurityCtl_MouseEnter;
                this.MouseLeave += OptionTradeSecurityCtl_MouseLeave;

                this.Child = _panel;
            }

            if (IsCall)
            {
                // Remove then Add moves the label to the end whether or not it is already a child,
                // giving the order text, icon, label; the corners are rounded on the left.
                _panel.Children.Remove(_deleteLabel);
                _panel.Children.Add(_deleteLabel);
                // The label stays collapsed until the pointer enters the tag.
                _deleteLabel.Visibility = Visibility.Collapsed;
                _panel.HorizontalAlignment = HorizontalAlignment.Left;

                this.CornerRadius = new CornerRadius(3, 0, 0, 3);
                // With top vertical alignment, Top acts as the tag's vertical offset inside its
                // parent.
                this.Margin = new Thickness(0, Top, 0, 0);
            }
            else
            {
                _panel.Children.Remove(_deleteLabel);
                // Inserting at 0 gives the order label, text, icon; the corners are rounded on the
                // right, which mirrors the call side.
                _panel.Children.Insert(0, _deleteLabel);
                _deleteLabel.Visibility = Visibility.Collapsed;

                _panel.HorizontalAlignment = HorizontalAlignment.Right;
                this.CornerRadius = new CornerRadius(0, 3, 3, 0);
                this.Margin = new Thickness(0, Top, 0, 0);
            }

            _panel.HorizontalAlignment = IsCall ? HorizontalAlignment.Left : HorizontalAlignment.Right;
            // Reflects _isBuy at the time of this call. A later change to IsBuy is shown only
            // after SetVisible is called again.
            _textBlock.Text = _isBuy ? "买入" : "卖出";

            if (_isBuy)
            {
                // Both the panel background and the border use the same colour at 0.7 opacity:
                // Red6 for buy and Green6 for sell.
                _panel.Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, 0.7);
                this.BorderBrush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, 0.7);
            }
            else
            {
                this.BorderBrush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, 0.7);
                _panel.Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, 0.7);
            }

            this.Visibility = Visibility.Visible;
        }

        private void _iconChange_MouseEnter(object? sender, MouseEventArgs e)
        {
            if (IsEnableChangeDirection)
            {
                _iconChange.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C4);
                _iconChange.SetResourceReference(WeldalioIcon.IconHoverFillProperty, BrushKeys.C4);
                _iconChange.Cursor = Cursors.Hand;
            }
        }

        private void _iconChange_MouseLeave(object? sender, MouseEventArgs e)
        {
            if (IsEnableChangeDirection)
            {
                _iconChange.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C5);
                _iconChange.SetResourceReference(WeldalioIcon.IconHoverFillProperty, BrushKeys.C5);
                _iconChange.Cursor = Cursors.Hand;
            }
        }

        private void _iconChange_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The returned Task is not awaited, so the click returns at once. With several
            // subscribers, only the last handler's Task is returned, and it is discarded as well.
            OnTradeDirectionChangedEvent?.Invoke(this);
        }

        private void _deleteBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OnCancelTradeControl?.Invoke(this);
        }

        private void _deleteBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            _deleteLabel.SetForegroundKey(BrushKeys.C1);
            _deleteLabel.Cursor = Cursors.None;
        }

        private void _deleteBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            _deleteLabel.SetForegroundKey(BrushKeys.C4);
            _deleteLabel.Cursor = Cursors.Hand;
        }

        private void OptionTradeSecurityCtl_MouseLeave(object sender, MouseEventArgs e)
        {
            _deleteLabel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hovering anywhere on the tag reveals the delete label, and leaving the tag collapses it
        /// again.
        /// </summary>
        private void OptionTradeSecurityCtl_MouseEnter(object sender, MouseEventArgs e)
        {
            _deleteLabel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only hides the tag. The built panel is kept, and SetVisible reuses it.
        /// </summary>
        public void SetCollapsed()
        {
            this.Visibility = Visibility.Collapsed;
        }
    }
}
