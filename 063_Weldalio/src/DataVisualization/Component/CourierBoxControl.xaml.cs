/*
 * Shows a compact courier strip over a chart for the current security, loading its event list over
 * HTTP and fading itself in and out. Setting Security clears the cached events. It starts
 * GetTextBlock only when the user setting is on, the plot area is large enough and the market
 * qualifies; when the area is too small, the load waits in _lazyGetData until IsShow is set to
 * true. GetTextBlock parses the JSON into _courierInfos, and NotifyUpdateAfterRequest hands them
 * to the content grid and starts Stewing. Stewing and the mouse handlers share the cts token:
 * entering the control cancels the pending fade, and leaving restarts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Context;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.Apm;
using Weldalio.Util;
using BoxState = Weldalio.Widgets.F10BoxState;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.DataVisualization.Component
{
    public class CourierBoxControl : UserControl, ISecuritySettable, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Seconds Stewing waits before fading out; Stewing multiplies it by 1000, so 10 gives a
        /// 10000 ms delay.
        /// </summary>
        private const int TASK_DELAY = 10;
        private const int imageLeftMargin = 8;
        private Label _closeLab;
        private readonly BlurryUserControl _blurry;

        #region 动画
        /// <summary>
        /// Runs from 1 to 1, so it pins opacity at full and replaces any running fade-out, holding
        /// it for 100 ms.
        /// </summary>
        private readonly DoubleAnimation _fadeinAnimation = new DoubleAnimation(1, 1, new Duration(TimeSpan.FromMilliseconds(100.0)));
        /// <summary>
        /// Slow fade used once the idle delay has passed; together with TASK_DELAY the strip starts
        /// fading 10 s after the last update or mouse leave and is invisible 3 s later.
        /// </summary>
        private readonly DoubleAnimation _fadeoutAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(3.0)));
        private readonly DoubleAnimation _hideAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(100.0)));
        #endregion 动画

        private CourierContentGrid _itemsGrid;
        private Image _courierImage = new Image() { Source = (ImageSource)Theme.Drawings["DrawingGroup.Courier"] };
        private Rectangle _rectangle;
        private Border _border;

        private readonly List<CourierInfo> _courierInfos = new();
        private readonly Canvas _canvas = new();
        /// <summary>
        /// Set once Stewing's delay has finished. After that, MouseLeave fades out at once instead
        /// of waiting again; the Security setter resets it when the security changes.
        /// </summary>
        private bool _stewed;
        private Security _security = Security.BadSecurity;
        private bool _isShow = true;
        private bool _firstTimeToShow = true;
        /// <summary>
        /// True when a load was skipped because the plot area was too small; the IsShow setter uses
        /// it to run the load later.
        /// </summary>
        private bool _lazyGetData;
        /// <summary>
        /// Replaced on each Stewing call; cancelling it stops a pending fade-out, as MouseEnter
        /// does.
        /// </summary>
        private CancellationTokenSource cts = new();
        private readonly IGetContainer _container;

        public event EventHandler<ShowCourierWindowEventArgs>? CourierWindowVisibleChanged;

        public CourierBoxControl(IGetContainer container)
        {
            _container = container;
            // Must run before the handlers below, because they and MakeBlurry use _closeLab,
            // _itemsGrid, _rectangle and _border, which Init creates.
            Init();
            Focusable = false;
            HorizontalAlignment = HorizontalAlignment.Center;
            this.SetFontSizeKey(FontKeys.Smaller);
            MouseEnter += (sender, e) =>
            {
                _closeLab.Visibility = Visibility.Visible;
                // Cancels a pending Stewing delay so the strip stays fully visible while the
                // pointer is over it.
                cts?.Cancel();
                SetState(BoxState.Selected);
            };
            MouseLeave += (sender, e) =>
            {
                _closeLab.Visibility = Visibility.Hidden;
                if (!_stewed)
                {
                    Stewing();
                }
                else
                {
                    SetState(BoxState.Hidden);
                }
            };
            _closeLab.MouseLeftButtonDown += (sender, e) =>
            {
                // Setting IsShow to false collapses the control; the lower-case "false" is then
                // persisted, which the Security setter compares against "true" on later loads.
                IsShow = false;
                WeldalioBratenor.Current.SendActionNew(24871, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "k线", "分时", "同花顺速递关闭");
                personal_center.instance.SetValue("function_set/information/show_garvitia_courier", IsShow.ToString().ToLower(), true);
                ConsoleCommands.ShowGarviTiaCourierCommand.command.Execute(IsShow, Application.Current.MainWindow);
            };
            SizeChanged += (sender, e) =>
            {
                // Keeps the content grid, blur layer and border the same size as the control.
                _itemsGrid.Height = ActualHeight;
                _blurry.Height = ActualHeight;
                _blurry.Width = ActualWidth;
                _border.Height = ActualHeight;
                _border.Width = ActualWidth;
            };
            _courierImage.SizeChanged += (sender, e) =>
            {
                // Places the one-pixel divider right of the icon: with a 30-pixel-wide image it
                // lands at 30 + 8 + 7 = 45, the width of the icon column set in MakeBlurry.
                _rectangle.Height = ActualHeight;
                Canvas.SetTop(_rectangle, 0);
                Canvas.SetLeft(_rectangle, _courierImage.ActualWidth + imageLeftMargin + 7);
            };
            IsVisibleChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue)
                {
                    // Closes the courier pop-up whenever this control becomes hidden.
                    _itemsGrid.ResetCourierWindow(false);
                }
            };

            _itemsGrid.CourierWindow.IsVisibleChanged += (sender, e) =>
            {
                CourierWindowVisibleChanged?.Invoke(this, new ShowCourierWindowEventArgs((bool)e.NewValue));
            };

            // The out parameter assigns the readonly _blurry, which the constructor allows; the
            // result is placed in _border, so Content is set only afterwards.
            MakeBlurry(_itemsGrid, out _blurry);
            Content = _border;
        }

        private void Init()
        {
            _itemsGrid = new CourierContentGrid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(14, 0, 0, 0)
            };
            _closeLab = new Label()
            {
                Content = new WeldalioIcon("DrawingGroup.NotifDelete") { SizePattern = IconSizePattern.S8X8 },
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Visibility = Visibility.Hidden,
                Margin = new Thickness(imageLeftMargin, 0, imageLeftMargin, 0)
            };
            _closeLab.SetForegroundKey(BrushKeys.Blue6);
            _courierImage.Margin = new Thickness(imageLeftMargin, 0, 0, 0);
            _rectangle = new Rectangle() { Width = 1 };
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            // The divider fades from transparent at both ends to opaque in the middle.
            linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#00EEEFF0"), 0));
            linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFEEEFF0"), 0.5));
            linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#00EEEFF0"), 1));
            _rectangle.Fill = linearGradientBrush;

            _border = new Border()
            {
                CornerRadius = new CornerRadius(4),
                BorderThickness = new Thickness(1),
            };
            _border.SetBorderBrushKey(BrushKeys.F3);
        }

        private void MakeBlurry(Grid chartgrid, out BlurryUserControl blurry)
        {
            // Children stack in the order they are added: the divider canvas at the bottom, then
            // the blur layer, icon, content grid, and the close label on top.
            Grid grid = new Grid();
            chartgrid.SetBackgroundKey(BrushKeys.Transparent);
            blurry = new BlurryUserControl();
            // The blur samples the host's chart canvas so the chart shows blurred behind the
            // strip.
            blurry.BlurContainer = _container.GetChartCanvas().AsPanel();
            blurry.SetBorderBrushKey(BrushKeys.F3);
            blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity8));
            blurry.Magnification = 0.25;
            blurry.BlurRadius = 4;
            _canvas.Children.Add(_rectangle);
            //解决折叠时leave不扩散问题
            grid.Children.Add(_canvas);
            grid.Children.Add(blurry);
            grid.Children.Add(_courierImage);
            grid.Children.Add(chartgrid);
            grid.Children.Add(_closeLab);

            // Column 0 (45 wide) holds the icon, column 2 (24 wide) holds the close label, and the
            // middle column holds the content; the blur layer spans all three.
            grid.AddColumns(3);
            grid.ColumnDefinitions[0].Width = new GridLength(45);
            grid.ColumnDefinitions[2].Width = new GridLength(24);

            grid.SetChildColumnRow(blurry, 0, 0);
            grid.SetChildColumnRowSpan(blurry, 3, 1);
            grid.SetChildColumnRow(_courierImage, 0, 0);
            grid.SetChildColumnRow(chartgrid, 1, 0);
            grid.SetChildColumnRow(_closeLab, 2, 0);

            // Starting values only; the control's SizeChanged handler later sets the blur layer to
            // the control's actual size.
            blurry.Height = double.MaxValue;
            blurry.Width = double.MaxValue;

            _border.Child = grid;
        }

        /// <summary>
        /// 安全信息
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                // A new security collapses the control until the new load finishes and sets
                // Visibility again.
                if (!_security.Equals(value))
                {
                    _stewed = false;//安全标志变化时恢复原始大小
                    Visibility = Visibility.Collapsed;
                }
                _security = value;
                _itemsGrid.Security = value;
                _lazyGetData = false;
                // Clearing here means that if the load is skipped, or returns no events, the old
                // security's items are not shown.
                _courierInfos.Clear();
                // Loading happens only when the stored setting is exactly "true".
                if (personal_center.instance.GetValue("function_set/information/show_garvitia_courier") != "true")
                {
                    return;
                }
                // Too small to fit: remember the load and let the IsShow setter run it once space
                // allows.
                if (!GetAreaEnough())
                {
                    _lazyGetData = true;
                    return;
                }
                if (_security.Market.IsOneOfShanghaiShenzhenStockA() || Security.Market == Markets.StockOff)
                {
                    _ = GetTextBlock(value);
                }
            }
        }

        public bool IsShow
        {
            get => _isShow;
            set
            {
                // Only Shanghai/Shenzhen A-share or StockOff markets can show the strip; anything
                // else collapses it.
                if (value && (_security.Market.IsOneOfShanghaiShenzhenStockA() || Security.Market == Markets.StockOff))
                {
                    if (_lazyGetData && GetAreaEnough())
                    {
                        _lazyGetData = false;
                        _ = GetTextBlock(_security);
                    }
                    // The lazy load above is asynchronous, so the count may still be zero here;
                    // GetTextBlock sets Visibility itself when the data arrives.
                    Visibility = _courierInfos.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }
                _isShow = value;
            }
        }

        private async Task GetTextBlock(Security m_security)
        {
            string url = string.Empty;
            try
            {
                if (Security.IsNullOrBad(m_security))
                {
                    return;
                }
                url = string.Format("http://eq.courier.example/stockCourier/api/courier/eventData/{0}/{1}.txt", m_security.Market.Info.OldID, m_security.Code);
                // Any failure here or in the parsing below, such as a missing property or a
                // non-numeric stime, goes to the catch block, which clears the items and collapses
                // the control.
                string responseStr = await url.HttpGetStringAsync(logResponse: true);
                // Drops the response if Security changed during the request, so a slow answer for
                // an earlier security does not replace the current one.
                if (!_security.Equals(m_security))
                {
                    return;
                }
                if (!string.IsNullOrEmpty(responseStr))
                {
                    List<CourierInfo> jsonInfos = new();
                    using var jd = JsonDocument.Parse(responseStr);
                    var root = jd.RootElement;
                    var dataJson = root.GetProperty("data");
                    // A null data or events value leaves _courierInfos as it was; the Security
                    // setter has already cleared it.
                    if (dataJson.ValueKind != JsonValueKind.Null)
                    {
                        var eventsJson = dataJson.GetProperty("events");
                        if (eventsJson.ValueKind != JsonValueKind.Null)
                        {
                            var events = eventsJson.EnumerateArray();
                            foreach (var cj in events)
                            {
                                CourierInfo courierInfo = new CourierInfo();
                                var contentJson = cj.GetProperty("content");
                                courierInfo.Content = contentJson.ToString();
                                var dateJson = cj.GetProperty("date");
                                courierInfo.Date = dateJson.ToString();
                                var cateNameJson = cj.GetProperty("catename");
                                courierInfo.CateName = cateNameJson.ToString();
                                var sTimeJson = cj.GetProperty("stime");
                                courierInfo.STime = Convert.ToInt64(sTimeJson.ToString());
                                jsonInfos.Add(courierInfo);
                            }
                            _courierInfos.Clear();
                            // Newest first: events with stime 100 and 200 are listed as 200, then
                            // 100.
                            _courierInfos.AddRange(jsonInfos.OrderByDescending(c => c.STime).ToList());
                        }
                    }
                }
                //为空时隐藏
                if (_courierInfos.Count == 0)
                {
                    Visibility = Visibility.Collapsed;
                    _itemsGrid.ResetCourierWindow(false);
                    return;
                }
                //设置是否可以显示
                bool visible = _isShow && (m_security.Market.IsOneOfShanghaiShenzhenStockA() || m_security.Market == Markets.StockOff);
                // When not visible the items are kept but the grid is not refreshed and Stewing is
                // not started.
                if (visible)
                {
                    if (_firstTimeToShow)
                    {
                        Visibility = Visibility.Visible;
                        _firstTimeToShow = false;
                    }
                    NotifyUpdateAfterRequest();
                }
                Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                _courierInfos.Clear();
                Visibility = Visibility.Collapsed;
                Logger.Error("快讯速递接口信息获取异常" + Environment.NewLine + "请求地址:[" + url + "]" + Environment.NewLine + ex.ToString(), true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CourierBoxControl),
                    Business = nameof(GetTextBlock),
                }, ex);
            }
        }
        private void NotifyUpdateAfterRequest()
        {
            // Runs at Background priority on the UI dispatcher, so the grid update and animations
            // happen on the UI thread after pending higher-priority work.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                handle_UI();
                // Normal restores full opacity, and Stewing then schedules the fade 10 s later.
                SetState(BoxState.Normal);
                Stewing();
            }), DispatcherPriority.Background);
        }

        private void handle_UI()
        {
            _itemsGrid.RefreshTitleInfos(_courierInfos);
        }

        public void SetState(BoxState state)
        {
            // With too little plot area the current opacity animation is left unchanged.
            if (!GetAreaEnough())
            {
                return;
            }
            switch (state)
            {
                case BoxState.Normal:
                    BeginAnimation(OpacityProperty, _fadeinAnimation);
                    break;

                case BoxState.Hidden:
                    BeginAnimation(OpacityProperty, _fadeoutAnimation);
                    break;

                case BoxState.Selected:
                    BeginAnimation(OpacityProperty, _fadeinAnimation);
                    break;
            }
        }

        private bool GetAreaEnough()
        {
            //如主窗口设置小于可见区域，且足以显示，自动显示
            double parentW = _container.GetPlotAreaData().PlotAreaWidth;
            double parentH = _container.GetPlotAreaData().PlotAreaHeight;
            // The control must fit both by its actual size and by its set Width and Height; if
            // Width or Height is unset (NaN), that comparison is false and the method returns
            // false.
            return parentW >= ActualWidth && parentH >= ActualHeight && parentW >= Width && parentH >= Height;
        }

        public void Hide()
        {
            // Starting the fade from the current opacity avoids a jump: at 0.4 it goes from 0.4 to
            // 0 over 100 ms.
            if (Opacity > 0)
            {
                _hideAnimation.From = Opacity;
                BeginAnimation(OpacityProperty, _hideAnimation);
            }
            _itemsGrid.ResetCourierWindow(false);
        }

        public async Task Stewing()
        {
            // Cancelling the previous source first ends any earlier pending delay, so only the
            // latest call can fade the control.
            cts.Cancel();
            cts.Dispose();
            cts = new CancellationTokenSource();
            try
            {
                // A cancelled delay throws, and the empty catch ends the method without fading or
                // setting _stewed.
                await Task.Delay(TASK_DELAY * 1000, cts.Token);
                SetState(BoxState.Hidden);
                _stewed = true;
            }
            catch
            {
            }
        }

        public void HandleThemeColorChanged()
        {
            // Reloads the icon from the theme so it matches the new colours.
            _courierImage.Source = (ImageSource)Theme.Drawings["DrawingGroup.Courier"];
        }

        public void ResetCourierWindow(bool visible)
        {
            _itemsGrid.ResetCourierWindow(visible);
        }
    }
}
