/*
 * Builds the rounded Border boxes that the chain layouts place on a Canvas, and wires their mouse
 * behaviour. Each builder positions its box from the entity's Top and Left, adds it to the canvas
 * itself and returns it, so the caller can keep it for drawing connectors. GetSecurtiyRectangle,
 * the builder the layouts call, adds hover highlighting and a trend-chart popup that
 * MakeTrendPopup creates on the first hover. A double click on such a box calls GoToQuotationPage
 * with the entity's current security. The popup and its chart live in static fields shared by
 * every box.
 */
using Weldalio.Context.Misc;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 表示一个行情矩形框
    /// </summary>
    public class PlotRectangle
    {
        /// <summary>
        /// One popup for all boxes of all layouts. It is created on the first MouseEnter and
        /// reused; later hovers only change its target and security.
        /// </summary>
        public static Popup trend_popup;
        /// <summary>
        /// The popup's chart, assigned in MakeTrendPopup. MouseEnter writes the hovered entity's
        /// security into it.
        /// </summary>
        public static ISecuritySettable PopupChart;

        /// <summary>
        /// 供重用的一个方法，用于生成从单一代码到矩形框的转换
        /// </summary>
        /// <param name="chainEntity"></param>
        /// <returns></returns>
        public static System.Windows.Controls.Border GetSingleSecurityRectangle(FuturesChain chainEntity, Canvas canvas)
        {
            // A name longer than 2 characters gets SingleRectangleWidth; for example, a
            // 3-character name gets the wide box and a 2-character name gets
            // SmallerSingleRectangleWidth.
            var rectangle = new Border()
            {
                Width = chainEntity.SecurityName.Length > 2 ? FuturesChain.SingleRectangleWidth : FuturesChain.SmallerSingleRectangleWidth,
                Height = FuturesChain.RectangleHeight,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(5)
            }.SetBackgroundKey(BrushKeys.F1).SetBorderBrushKey(BrushKeys.L2);

            ColumnDefinition col1 = new() { Width = GridLength.Auto };
            RowDefinition row1 = new() { Height = GridLength.Auto };

            var securityNameLabel = new Label()
            {
                Content = chainEntity.SecurityName,
                Opacity = 0.6,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                FontSize = chainEntity.FontSize,
            }.SetForegroundKey(BrushKeys.T2);

            Grid group = new()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Children = { securityNameLabel }
            };
            Grid.SetColumn(securityNameLabel, 0);
            Grid.SetRow(securityNameLabel, 0);

            rectangle.Child = group;

            // The box is placed and added to the canvas here, so callers must not add the returned
            // Border again; WPF rejects an element that already has a parent.
            Canvas.SetTop(rectangle, chainEntity.Top);
            Canvas.SetLeft(rectangle, chainEntity.Left);
            canvas.Children.Add(rectangle);
            return rectangle;
        }
        /// <summary>
        /// 供重用的一个方法，用于生成从单一代码到矩形框的转换
        /// </summary>
        /// <param name="chainEntity"></param>
        /// <returns></returns>
        public static System.Windows.Controls.Border SetTitleRectangle(FuturesChain chainEntity, Canvas canvas)
        {
            // Fixed width of 100, with no border or background set. The height follows the same
            // FontSize > 12 rule as GetSecurtiyRectangle.
            var rectangle = new Border()
            {
                Width = 100,
                Height = chainEntity.FontSize > 12 ? FuturesChain.BiggerRectangleHeight : FuturesChain.RectangleHeight,
            };

            ColumnDefinition col1 = new() { Width = GridLength.Auto };
            RowDefinition row1 = new() { Height = GridLength.Auto };

            var securityNameLabel = new Label()
            {
                Content = chainEntity.SecurityName,
                Opacity = 0.6,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                FontSize = chainEntity.FontSize,
            }.SetForegroundKey(BrushKeys.T2);

            Grid group = new()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Children = { securityNameLabel }
            };
            Grid.SetColumn(securityNameLabel, 0);
            Grid.SetRow(securityNameLabel, 0);

            rectangle.Child = group;

            Canvas.SetTop(rectangle, chainEntity.Top);
            Canvas.SetLeft(rectangle, chainEntity.Left);
            canvas.Children.Add(rectangle);
            return rectangle;
        }

        /// <summary>
        /// 供重用的一个方法，用于集合绘制的个体
        /// </summary>
        /// <param name="chainEntity"></param>
        /// <param name="canvas"></param>
        public static System.Windows.Controls.Border GetSecurtiyRectangle(FuturesChain chainEntity, Canvas canvas)
        {
            // With FontSize above 12 the box gets BiggerRectangleHeight; for example, the 14-point
            // entities get the bigger height.
            var rectangle = new Border()
            {
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(5),
                Height = chainEntity.FontSize > 12 ? FuturesChain.BiggerRectangleHeight : FuturesChain.RectangleHeight
            }.SetBackgroundKey(BrushKeys.F2).SetBorderBrushKey(BrushKeys.L2);
            // Width is chosen in three steps. A null name gets SmallerSingleRectangleWidth, and a
            // name of 3 or more characters gets RectangleWidth. Any non-zero entity Width then
            // overrides both.
            if (chainEntity.SecurityName != null)
            {
                rectangle.Width = chainEntity.SecurityName.Length >= 3 ? FuturesChain.RectangleWidth : FuturesChain.SmallerRectangleWidth;
            }
            else
            {
                rectangle.Width = FuturesChain.SmallerSingleRectangleWidth;
            }
            if (chainEntity.Width != 0)
            {
                rectangle.Width = chainEntity.Width;
            }

            // 给rectangle分栅格
            ColumnDefinition col1 = new() { Width = GridLength.Auto };
            ColumnDefinition col2 = new() { Width = GridLength.Auto };
            ColumnDefinition col3 = new() { Width = GridLength.Auto };
            ColumnDefinition col4 = new() { Width = GridLength.Auto };
            RowDefinition row1 = new() { Height = GridLength.Auto };

            // Four auto-sized columns, in order: name, separator, price, change.
            Grid rectangleCol = new()
            {
                VerticalAlignment = VerticalAlignment.Center,
                ColumnDefinitions = { col1, col2, col3, col4 },
                RowDefinitions = { row1 }
            };
            var securityNameLabel = new Label()
            {
                Content = chainEntity.SecurityName,
                Opacity = 0.6,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                FontSize = chainEntity.FontSize,
                Margin = new Thickness(10, 0, 10, 0)
            }.SetForegroundKey(BrushKeys.T2);
            rectangleCol.Children.Add(securityNameLabel);
            Grid.SetColumn(securityNameLabel, 0);
            Grid.SetRow(securityNameLabel, 0);
            // The current security starts highlighted with F3 and full opacity. MouseLeave checks
            // the same flag, so this highlight survives hovering.
            if (chainEntity.IsCurrentSecurity)
            {
                // 当框为当前鼠标选中时，应用这种颜色
                rectangle.SetBackgroundKey(BrushKeys.F3);
                securityNameLabel.Opacity = 1;
            }

            // A 1-pixel GridSplitter in column 1 serves as the vertical divider between name and
            // price.
            GridSplitter leftSplitter = new GridSplitter()
            {
                Width = 1,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 3, 5, 3)
            }.SetBackgroundKey(BrushKeys.L2);
            rectangleCol.Children.Add(leftSplitter);
            Grid.SetColumn(leftSplitter, 1);
            Grid.SetRow(leftSplitter, 0);

            // 追加一个文本框，命名为 Price
            var price = new TextBlock
            {
                Text = chainEntity.CurrentPrice,
                TextAlignment = TextAlignment.Left,
                FontSize = chainEntity.FontSize
            }.SetForegroundKey(chainEntity.CurrentColorBrushKey);
            // Price and change share CurrentColorBrushKey, so both always show in the same colour.
            rectangleCol.Children.Add(price);
            Grid.SetColumn(price, 2);
            Grid.SetRow(price, 0);

            var diff = new TextBlock
            {
                Text = chainEntity.Diff,
                TextAlignment = TextAlignment.Right,
                FontSize = chainEntity.FontSize,
                Margin = new Thickness(5, 0, 0, 0)
            }.SetForegroundKey(chainEntity.CurrentColorBrushKey);
            rectangleCol.Children.Add(diff);
            Grid.SetColumn(diff, 3);
            Grid.SetRow(diff, 0);

            rectangle.Child = rectangleCol;

            Canvas.SetTop(rectangle, chainEntity.Top);
            Canvas.SetLeft(rectangle, chainEntity.Left);
            canvas.Children.Add(rectangle);

            // Only ClickCount == 2 acts, so single clicks do nothing. The lambda captures
            // chainEntity and reads CurrentSecurity when the click happens, not when the box is
            // built.
            rectangle.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (e.ClickCount == 2)
                {
                    GoToQuotationPage(chainEntity.CurrentSecurity);
                }
            };

            // Hover highlights the box and shows the shared popup. MakeTrendPopup assigns
            // PopupChart, so the null check on trend_popup also ensures PopupChart is set before
            // it is used below.
            rectangle.MouseEnter += (sender, e) =>
            {
                rectangle.SetBackgroundKey(BrushKeys.F3);
                securityNameLabel.Opacity = 1;
                if (trend_popup == null)
                {
                    trend_popup = MakeTrendPopup();
                }
                PopupChart.Security = chainEntity.CurrentSecurity;
                // The popup is re-anchored to whichever box is hovered; PlacementMode.Top puts it
                // above that box.
                trend_popup.PlacementTarget = sender as UIElement;
                trend_popup.IsOpen = true;
            };
            // Restores F2 and 0.6 opacity only for boxes that are not the current security,
            // matching their initial look. The popup must be closed here because it is built with
            // StaysOpen = true.
            rectangle.MouseLeave += (sender, e) =>
            {
                if (!chainEntity.IsCurrentSecurity)
                {
                    rectangle.SetBackgroundKey(BrushKeys.F2);
                    securityNameLabel.Opacity = 0.6;
                }
                if (trend_popup != null)
                {
                    trend_popup.IsOpen = false;
                }
            };
            return rectangle;
        }

        /// <summary>
        /// 跳转或创建到行情页面
        /// </summary>
        /// <param name="currentSecurity"></param>
        public static void GoToQuotationPage(Weldalio.Core.Security currentSecurity)
        {
            // Nothing happens when IsNullOrBad reports the security as null or bad.
            if (!Security.IsNullOrBad(currentSecurity))
            {
                var results = new KeyboardElfResultCastArgs() 
                { 
                    new_security = currentSecurity 
                };
                // The quotation page is shown first, and the command carrying the security then
                // runs against the main window.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);

                ConsoleCommands.keyboard_elf_result_cast.command.Execute(results, System.Windows.Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// 创建趋势图
        /// </summary>
        /// <returns></returns>
        static Popup MakeTrendPopup()
        {
            // A 560 × 390 popup placed above its target. It holds a closing-price-only chart in a
            // DockPanel, wrapped in a Border with a 1-pixel outline.
            var popup = new Popup();

            // 趋势图自体
            var widget = Helpers.MakeChartNumber01(ChartGroupBarTypes.ClosingPriceOnly);
            // PopupChart is set here only, once, when the shared popup is first created.
            PopupChart = widget as ISecuritySettable;
            widget.CastGroup = WidgetGroups.InLayout;
            widget.BorderThickness = new Thickness(2);

            // 完成项目树的结构组合
            var dockpanel = new DockPanel();
            dockpanel.Children.Add(widget);

            popup.Width = 560;
            popup.Height = 390;
            popup.Placement = PlacementMode.Top;
            // StaysOpen = true keeps the popup open regardless of outside clicks; MouseLeave
            // closes it explicitly.
            popup.StaysOpen = true;

            var border = new Border().SetBorderBrushKey(BrushKeys.L4); border.BorderThickness= new Thickness(1);
            border.Child = dockpanel;

            popup.Child = border;
            return popup;
        }
    }
}
