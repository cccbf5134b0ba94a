/*
 * Supplies the draw-line component with its host services. It owns one instance each of the
 * logger, tracking controller, trade data provider, plan-share service and HTTP helper, and
 * exposes them through the interface. It answers settings and UI requests from chart
 * configuration, theme, server time and account, and shows dialogs and tips. The handler
 * properties are left for the component to set.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.Sdk;
using static Weldalio.Sdk.ChartConfigManager;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Jalsavan.Sdk;
using Weldalio.DataVisualization.Component.UniversalComponent.Util;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class DrawLineTool : IDrawLineTool
    {
        /// <summary>
        /// Read once when the tool is created, so a later account change is seen only if UserName
        /// is set.
        /// </summary>
        private string _userName = NewProtocol.CurrentToken.Info.Account;

        /// <summary>
        /// Default brush keys are taken from the normal candlestick border pens at construction
        /// time.
        /// </summary>
        public string RiseBrushKey { get; set; } = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.BorderRisePen;
        public string FallBrushKey { get; set; } = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.BorderFallPen;

        public string UserName { get => _userName; set => _userName = value; }

        /// <summary>
        /// Backing field for IsDarkThemeColor. Its getter overwrites it from the current theme on
        /// every read, so a value set through the setter lasts only until the next read.
        /// </summary>
        private bool _isDarkThemeColor;

        /// <summary>
        /// 是否是暗黑色 默认不是暗黑色 关于画线插件的暗黑色设置方式 只有一个属性BackgroundColor，你可以通过模块提供的颜色来设置插件的ForegroundColor，在（NewThemeColorChangedHandler）事件回调里修改
        /// </summary>
        public bool IsDarkThemeColor { get => (_isDarkThemeColor = ResourcesManager.Current.ThemeName.Equals("ThemeLight") == false); set => _isDarkThemeColor = value; }


        /// <summary>
        /// Created together with the tool and exposed through the read-only properties below, so
        /// the component always gets the same instances.
        /// </summary>
        private DrawLineToolLogger _logger = new DrawLineToolLogger();
        private DrawLineBratenorController _bratenorController = new DrawLineBratenorController();
        private DrawLineTradeDataProvider _tradeDataProvider = new DrawLineTradeDataProvider();
        private DrawLinePlanShare _drawLinePlanShare = new DrawLinePlanShare();
        private DrawLineHttpHelper _drawlineHttpHelper = new DrawLineHttpHelper();
        public DrawLineTool()
        {

        }
        public ILogger Logger => _logger;
        public IBratenorController BratenorController => _bratenorController;
        public ITradeDataProvider TradeDataProvider => _tradeDataProvider;
        public IDrawLinePlanShare DrawLinePlanShare => _drawLinePlanShare;
        public IDrawLineHttpHelper DrawLineHttpHelper => _drawlineHttpHelper;
        /// <summary>
        /// These handlers are only stored here; the component assigns them, and nothing in this
        /// class invokes them.
        /// </summary>
        public Action NewThemeColorChangedHandler { get; set; }
        public IDrawLineTool.PreviewKeyDown PreviewKeyDownHandler { get; set; }
        public IDrawLineTool.DrawLineDataPush DrawlineDataPushHandler { get; set; }

        /// <summary>
        /// 获取cookie
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetCookie()
        {
            // Same cookie lookup as the HTTP helper: the cached site cookie first, then a forced
            // fetch when it is empty.
            string Header = CookieManager.GetOfficialSiteCookie();
            if (string.IsNullOrEmpty(Header))
                Header = await CookieManager.ForceGetCookie();
            return Header;
        }

        //获取当前服务器时间
        public DateTime GetCurrentTime()
        {
            // Uses the service's server time rather than the local clock.
            return DateTimeService.ServerTime;
        }

        //获取首字母拼音
        public string GetFirstPinYinSpell(string text)
        {
            return PingYinHelper.GetFirstSpell(text);
        }

        //获取对应周期跨周期线条是否显示
        public bool GetCrossPeriodLineVisible(int periodId)
        {
            //跨周期显示
            if (Periods.one_min.GetRealId() - 5 <= periodId && periodId < Periods.five_sec.GetRealId())
            {
                // Each band starts five ids below its anchor period and ends before the next
                // anchor, so one_min minus 5 falls in the minute band. If a band's master switch
                // is off, the line is hidden. Inside an enabled band, only an explicit unchecked
                // entry for this id hides it, and an id with no entry stays visible.
                if (!ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossPeriodItem =
                    ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossPeriodItem != null && !crossPeriodItem.IsChecked)
                {
                    return false;
                }
            }
            else if (Periods.five_sec.GetRealId() - 5 <= periodId && periodId < Periods.day.GetRealId())
            {
                if (!ChartConfigManager.ChartShowConfig.SecondLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossPeriodItem =
                    ChartConfigManager.ChartShowConfig.SecondLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossPeriodItem != null && !crossPeriodItem.IsChecked)
                {
                    return false;
                }
            }
            else if (Periods.day.GetRealId() <= periodId && periodId < Periods.week.GetRealId())
            {
                if (!ChartConfigManager.ChartShowConfig.DayLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossPeriodItem = ChartConfigManager.ChartShowConfig.DayLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossPeriodItem != null && !crossPeriodItem.IsChecked)
                {
                    return false;
                }
            }
            else if (Periods.week.GetRealId() <= periodId && periodId < Periods.month.GetRealId())
            {
                if (!ChartConfigManager.ChartShowConfig.WeekLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossPeriodItem =
                    ChartConfigManager.ChartShowConfig.WeekLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossPeriodItem != null && !crossPeriodItem.IsChecked)
                {
                    return false;
                }
            }
            else if (Periods.month.GetRealId() <= periodId && periodId < Periods.year.GetRealId())
            {
                //季
                if (periodId == Periods.season.GetRealId())
                {
                    if (!ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.IsChecked)
                    {
                        return false;
                    }
                    var crossPeriodItem =
                        ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                    if (crossPeriodItem != null && !crossPeriodItem.IsChecked)
                    {
                        return false;
                    }
                }

                // Season ids must pass both the season and the month settings, while other ids in
                // this band check only the month settings.
                if (!ChartConfigManager.ChartShowConfig.MonthLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossPeriodItem2 =
                    ChartConfigManager.ChartShowConfig.MonthLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossPeriodItem2 != null && !crossPeriodItem2.IsChecked)
                {
                    return false;
                }
            }
            else if (periodId >= Periods.year.GetRealId())
            {
                if (!ChartConfigManager.ChartShowConfig.YearLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossPeriodItem =
                    ChartConfigManager.ChartShowConfig.YearLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossPeriodItem != null && !crossPeriodItem.IsChecked)
                {
                    return false;
                }
            }

            // Ids below the minute band match no branch and are always visible.
            return true;
        }

        //获取中轴Catalog
        public bool GetKLineAxisOverTurn()
        {
            return ChartConfigManager.ChartShowConfig.KLineAxisOverTurn;
        }

        //对话框
        public bool ShowNotifyBox(string content, string okContent, string cancelContent, Window ownerWindow)
        {
            NotifyBox notify = new NotifyBox() {Mode = NotifyType.Tip};
            notify.MessageContent.Text = content;
            notify.LeftButton.Content = okContent;
            notify.RightButton.Content = cancelContent;
            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Size_12 };
            notify.ImageLabel.Content = icon;
            notify.ImageLabel.Visibility = Visibility.Visible;
            // The window is 320 by 150, centred on screen, owned by the caller's window and titled
            // as an operation confirmation.
            Window window = notify.MakeNotifyWindow(notify, 320, 150, WindowStartupLocation.CenterScreen, ownerWindow,
                "操作确认");

            // The outcome comes from NotifyBoxResult rather than the dialog's return value; any
            // close other than OK returns focus to the owner window.
            if (window.ShowDialog().HasValue)
            {
                if (notify.NotifyBoxResult == NotifyBox.NotifyBoxResultType.OK)
                {
                    return true;
                }
                ownerWindow.Focus();
                return false;
            }

            return false;
        }

        //弹出TipBox
        public void ShowTipOnElement(string content, UIElement ui, System.Windows.Controls.Primitives.PlacementMode mode)
        {
            // The tip is shown with an empty title.
            TippBox.Show("", content, ui, mode);
        }

        public void ShowTipOnMainWindow(string tipMessage)
        {
            // The tip is placed on the window under the cursor. The vertical offset of minus a
            // third of its height lifts it above centre, so a 900-pixel window gives -300.
            var mainWindow = LayoutWindowManager.GetWindowWithInCursor();
            TippBox.Show(string.Empty, tipMessage, mainWindow,
                System.Windows.Controls.Primitives.PlacementMode.Center, -1 * mainWindow.ActualHeight / 3, 0);
        }

        //APM错误日志上报
        public void UploadErrorInfo(string bussiness, string subname, Exception exception, string logMessage)
        {
            // Passes the exception and message straight to the APM logger under the given business
            // and sub-name.
            APMLogger.AddException(bussiness, subname, exception, logMessage);
        }
    }
}
