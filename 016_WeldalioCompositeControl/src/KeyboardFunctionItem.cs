/*
 * Builds one row of the keyboard lookup list: a 290 by 24 DockPanel showing a code, a name and a
 * market, laid out differently for each item kind. code_item fills the texts and stores the
 * security in the self-stock button grid's Tag. itemType then builds the layout, and for
 * securities it adds an add/already-added toggle. Each time that toggle grid becomes visible, a
 * worker thread checks the self-stock list and sends the answer back to the UI thread, which shows
 * the matching button.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Core;
using System.Threading;
using System.Windows.Input;
using Weldalio.Bratenor;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using Weldalio.Context.Misc;
using Weldalio.Sdk.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 键盘精灵的项
    /// </summary>
    public class KeyboardFunctionItem : UserControl
    {
        /// <summary>
        /// Wraps the security so it can pass through the single object argument that a
        /// parameterized Thread start hands to JudgeIsContains.
        /// </summary>
        public class SecurityClass
        {
            /// <summary>
            /// 股票
            /// </summary>
            public Security security { get; set; }
        }
        private KeyboardItemType _itemType;
        /// <summary>
        /// The add handler rebuilds the security from this item's market_str and code, so code_item
        /// must be set before the add button can be clicked.
        /// </summary>
        private CodeListItem _code_item;

        private TextBlock CodeTextBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private TextBlock NameTextBlock = new TextBlock { Width = 128, VerticalAlignment = VerticalAlignment.Center };
        private TextBlock MarketTextBlock = new TextBlock { Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// The two labels share one grid cell and overlap. Every path that changes them shows one
        /// and collapses the other, with add visible at first.
        /// </summary>
        private Label already_button = new Label { Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        private Label add_button = new Label { Visibility = Visibility.Visible, VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// LastChildFill is off, so the market text, added last, keeps its own width instead of
        /// stretching across the gap between the left and right groups.
        /// </summary>
        private DockPanel format_panel = new DockPanel { LastChildFill = false, VerticalAlignment = VerticalAlignment.Center };
        private Grid selfstock_btn_grid = new Grid { Margin = new Thickness(3, 0, 0, 0), Width = 18 };
        public KeyboardFunctionItem() : base()
        {
            // In the security layout the widths add up like this: 64 code and 128 name on the
            // left; the 18-wide button grid with a 3 left margin on the right; and the market text
            // beside it with a 4 right margin.
            Width = 290;
            Height = 24;
            Padding = new Thickness(2, 0, 0, 0);
            Content = format_panel;
            VerticalContentAlignment = VerticalAlignment.Center;
        }
        /// <summary>
        /// Each set appends the shared text blocks to format_panel, so set it only once per
        /// instance, because WPF throws when an element is added to a panel that already holds it.
        /// </summary>
        public KeyboardItemType itemType
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                #region 证券
                if (value == KeyboardItemType.Security)
                {
                    CodeTextBlock.Width = 64;
                    NameTextBlock.Width = 128;
                    DockPanel.SetDock(CodeTextBlock, Dock.Left);
                    CodeTextBlock.SetForegroundKey(BrushKeys.SecurityName);
                    // Right-docked children stack inward from the right edge in the order they are
                    // added. The button grid, added first, sits rightmost, and the market text
                    // sits just left of it.
                    format_panel.Children.Add(CodeTextBlock);
                    DockPanel.SetDock(NameTextBlock, Dock.Left);
                    NameTextBlock.SetForegroundKey(BrushKeys.SecurityName);
                    format_panel.Children.Add(NameTextBlock);

                    add_button.Padding = new Thickness(2, 3, 2, 1);
                    add_button.BorderThickness = ThickNessHelper.zero;
                    add_button.Background = Brushes.Transparent;
                    DrawingImage add_drawing = Theme.MakeDrawingImageFromDrawing("DrawingGroup.KeyBoardAdd");
                    Image add_image = new Image() { Source = add_drawing };
                    DrawingImage already_drawing = Theme.MakeDrawingImageFromDrawing("DrawingGroup.WhiteCircleSuccess");
                    Image already_image = new Image() { Source = already_drawing };
                    add_button.Content = add_image;
                    add_button.Height = 18;
                    add_button.ToolTip = "点击添加自选";

                    already_button.Padding = new Thickness(2, 3, 2, 1);
                    already_button.BorderThickness = ThickNessHelper.zero;
                    already_button.Background = Brushes.Transparent;
                    already_button.Content = already_image;
                    already_button.Height = 18;
                    already_button.ToolTip = "已添加自选";
                    selfstock_btn_grid.Children.Add(add_button);
                    selfstock_btn_grid.Children.Add(already_button);
                    //添加事件
                    add_button.PreviewMouseLeftButtonDown += Add_button_MouseLeftButtonDown;
                    already_button.PreviewMouseLeftButtonDown += Already_button_PreviewMouseLeftButtonDown; ;
                    format_panel.Children.Add(selfstock_btn_grid);
                    DockPanel.SetDock(selfstock_btn_grid, Dock.Right);

                    //市场放最后            
                    DockPanel.SetDock(MarketTextBlock, Dock.Right);
                    MarketTextBlock.SetForegroundKey(BrushKeys.C4);
                    format_panel.Children.Add(MarketTextBlock);


                    // Hooked only for security rows, so the self-stock query never runs for the
                    // other kinds.
                    selfstock_btn_grid.IsVisibleChanged += Selfstock_btn_grid_IsVisibleChanged;
                }
                #endregion
                else if (value == KeyboardItemType.F10type)
                {
                    CodeTextBlock.Width = 64;
                    NameTextBlock.Width = 128;
                    // With no button grid, a 25 right margin (18 + 3 + 4) places the market text
                    // at the same spot as on security rows.
                    MarketTextBlock.Margin = new Thickness(0, 0, 25, 0);
                    //加入代码
                    DockPanel.SetDock(CodeTextBlock, Dock.Left);
                    CodeTextBlock.SetForegroundKey(BrushKeys.C2);
                    format_panel.Children.Add(CodeTextBlock);
                    DockPanel.SetDock(NameTextBlock, Dock.Left);
                    NameTextBlock.SetForegroundKey(BrushKeys.C1);
                    format_panel.Children.Add(NameTextBlock);
                    //市场放最后            
                    DockPanel.SetDock(MarketTextBlock, Dock.Right);
                    MarketTextBlock.SetForegroundKey(BrushKeys.C4);
                    format_panel.Children.Add(MarketTextBlock);
                }
                else if (value == KeyboardItemType.FaXian)
                {
                    // This kind shows only code and market. The tooltip check reads
                    // CodeTextBlock.Text as it stands now, so code_item must already be set for
                    // long texts to get a tooltip.
                    CodeTextBlock.Width = 200;
                    if (CodeTextBlock.Text.Length > 0)
                    {
                        FormattedText wid = Helpers.MakeFormattedText(CodeTextBlock.Text, Brushes.White, CodeTextBlock.FontSize);
                        // The text is measured at the block's font size. A measured width of 180
                        // gets the full text as a tooltip, while 150 does not.
                        if (wid.Width > 168)
                        {
                            CodeTextBlock.ToolTip = CodeTextBlock.Text;
                        }
                    }
                    MarketTextBlock.Margin = new Thickness(0, 0, 24, 0);
                    //加入代码
                    DockPanel.SetDock(CodeTextBlock, Dock.Left);
                    CodeTextBlock.SetForegroundKey(BrushKeys.C2);
                    format_panel.Children.Add(CodeTextBlock);
                    //市场放最后            
                    DockPanel.SetDock(MarketTextBlock, Dock.Right);
                    MarketTextBlock.SetForegroundKey(BrushKeys.C4);
                    format_panel.Children.Add(MarketTextBlock);
                }
            }
        }

        /// <summary>
        /// 扩展查询单支股是否为自选股
        /// </summary>
        /// <param name="securityClass"></param>
        public void JudgeIsContains(object securityClass)
        {
            // The argument must be a SecurityClass: any other type makes the as-cast null and the
            // property read throws. A null or bad security leaves the buttons unchanged.
            Security security = (securityClass as SecurityClass).security;
            if (!Security.IsNullOrBad(security))
            {
                // Runs on the worker thread, so only the Contains query stays off the UI thread.
                // Each button swap goes through Dispatcher.Invoke, because the labels belong to
                // the UI thread, and the worker waits until that swap has run.
                if (NewProtocol.SelfStock.Contains(security))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        add_button.Visibility = Visibility.Collapsed;
                        already_button.Visibility = Visibility.Visible;
                    });
                    return;
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        add_button.Visibility = Visibility.Visible;
                        already_button.Visibility = Visibility.Collapsed;
                    });
                    return;
                }
            }
        }

        /// <summary>
        /// 选中时发生的事情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Selfstock_btn_grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on both hide and show. Only becoming visible runs the query,
            // and each such change starts a new thread.
            if (!selfstock_btn_grid.IsVisible)
                return;
            //触发行查询是否自选
            Security security = (Security)((sender as Grid).Tag);
            if (security == null)
                return;
            SecurityClass securityClass = new SecurityClass();
            securityClass.security = security;
            Thread thread = new Thread(JudgeIsContains);
            thread.Start(securityClass);
        }

        private void Already_button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse-down handled and does nothing else, so clicking the added marker
            // never removes the security.
            e.Handled = true;
        }

        private void Add_button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The buttons flip before the add is tried, so the row shows as added, and the tip
            // appears, even when the market or code is empty or the security is bad.
            add_button.Visibility = Visibility.Collapsed;
            already_button.Visibility = Visibility.Visible;
            if (this._code_item.market_str.Length > 0 && this._code_item.code.Length > 0)
            {
                //添加自选
                Security security = new Security(this._code_item.market_str, this._code_item.code);
                if (!Security.IsNullOrBad(security))
                {
                    // The add writes to the shared self-stock list, and the action is then
                    // reported through BratenorControl with the page, input kinds and labels
                    // given.
                    NewProtocol.SelfStock.Add(security, true);
                    BratenorControl.SendActionAnywhere(24834, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.Async, null, "加自选", "输入框");
                }
            }
            //提醒
            TippBox.Show("Common.TipBox.AddedFavorite", "", add_button, PlacementMode.Bottom, 1);
            // Marking the tunnelling mouse-down handled means the paired bubbling
            // MouseLeftButtonDown arrives already handled, so ancestor handlers registered without
            // handledEventsToo do not also react.
            e.Handled = true;
        }

        public CodeListItem code_item
        {
            get { return _code_item; }
            set
            {
                _code_item = value;
                // value must not be null, and its market_str and code must be non-null, because
                // their lengths are read below.
                CodeTextBlock.Text = value.code_display;
                NameTextBlock.Text = value.name;
                MarketTextBlock.Text = value.market_display;
                //显示是否是自选股
                if (value.market_str.Length > 0 && value.code.Length > 0)
                {
                    //加自选股
                    Security security = new Security(value.market_str, value.code);
                    selfstock_btn_grid.Tag = security;
                }
            }
        }
    }
}
