/*
 * A static front for the trend chart's settings in ChartConfig.Instance.ChartOperation. Most
 * properties read or write that config directly. The trend-line and average-line pens are cached
 * and rebuilt only when their setting stops matching a cloned snapshot. GetOverlapBrushkey turns
 * the three overlay placeholder keys into configured brush keys. OpenChartConfigWindow shows the
 * settings dialog modally and saves the config when it closes, and ReloadPen forces both pens to
 * be rebuilt.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Interface;
using Weldalio.Sdk.Config;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Setters write into the shared config object at once. Persisting is up to
    /// ConfigManager.ConfigSave, which this class calls only from the settings dialog's Closed
    /// handler.
    /// </summary>
    public static class TrendConfig
    {
        #region 十字线
        /// <summary>
        /// 鼠标左键控制十字线显示或隐藏
        /// </summary>
        public static bool MouseLeftControlCrosshairsShowOrHide
        {
            get { return ChartConfig.Instance.ChartOperation.MouseLeftControlCrosshairsShowOrHide; }
        }
        /// <summary>
        /// 十字线样式
        /// </summary>
        public static Crosshairs CrossLine
        {
            get { return ChartConfig.Instance.ChartOperation.Crosshairs; }
        }
        /// <summary>
        /// 拖拽浮窗
        /// </summary>
        public static bool DragFloatWindow
        {
            // The bool maps onto the two-value enum: true means DragWindow (drag mode) and false
            // means StaticWindow.
            get { return ChartConfig.Instance.ChartOperation.FloatWindowType == FloatWindowType.DragWindow; }
            // Setting true stores DragWindow and reads back true; setting false stores
            // StaticWindow and reads back false.
            set
            {
                if(value)
                {
                    ChartConfig.Instance.ChartOperation.FloatWindowType = FloatWindowType.DragWindow;
                }
                else
                {
                    ChartConfig.Instance.ChartOperation.FloatWindowType = FloatWindowType.StaticWindow;
                }
            }
        }
        #endregion

        #region 鼠标操作
        /// <summary>
        /// 鼠标滚动是否弹出设置窗口
        /// </summary>
        public static bool MouseWheelShowSettingWindow{ get { return ChartConfig.Instance.ChartOperation.MouseWheelShowSettingWindow; } set { ChartConfig.Instance.ChartOperation.MouseWheelShowSettingWindow = value; } }
        /// <summary>
        /// 鼠标滚动联动时间日K图
        /// </summary>
        public static ChartMouseWheelType ZoomTrendAndCandle { get { return ChartConfig.Instance.ChartOperation.ZoomTrendAndCandle; } set { ChartConfig.Instance.ChartOperation.ZoomTrendAndCandle = value; } }
        #endregion

        #region 均线
        /// <summary>
        /// 分时曲线样式设置
        /// </summary>
        public static TrendLine TrendLine
        { 
            // Returns the config's current TrendLine on each access, and TrendLinePen compares its
            // snapshot against this.
            get 
            {
               return ChartConfig.Instance.ChartOperation.TrendLine;
            } 
        }
        /// <summary>
        /// 分时曲线样式设置
        /// </summary>
        private static TrendLine _oldTrendLine { get; set; } = new TrendLine();
        public static Pen TrendLinePen
        {
            get
            {
                // Each access goes back to the config through TrendLine.
                var _key = TrendLine.BrushKey;
                var _lineThickness = TrendLine.LineThickness;
                var _opacity = TrendLine.Opacity;

                // Rebuilds when the pen is still null or the snapshot no longer equals the current
                // TrendLine. For example, if Equals takes opacity into account and opacity goes
                // from 1.0 to 0.5, the next get returns a new pen.
                if (_trendLinePen == null || !_oldTrendLine.Equals(TrendLine))
                {
                    // The three-argument MakePen is used here, with no dash style, unlike the
                    // price-cage pens in TradeConfing.
                    _trendLinePen = Pens.MakePen(_key, _lineThickness, _opacity);
                    // The snapshot is a clone, so later edits to the config object do not change
                    // it as well.
                    _oldTrendLine = TrendLine.Clone();
                }
                return _trendLinePen;
            }
            private set
            {
                _trendLinePen = value;
            }
        }

        /// <summary>
        /// 分时均线样式设置
        /// </summary>
        public static CommonLine AverageLine
        {
            get { return ChartConfig.Instance.ChartOperation.AverageLine; }
        }

        /// <summary>
        /// 分时均线样式设置
        /// </summary>
        private static CommonLine _oldAverageLine { get; set; } = new CommonLine();
        public static Pen AverageLinePen
        {
            get
            {
                var _key = AverageLine.BrushKey;
                var _lineThickness = AverageLine.LineThickness;
                var _opacity = AverageLine.Opacity;

                // Same lazy rebuild rule as TrendLinePen, checked against the average-line
                // snapshot.
                if (_averageLinePen == null || !_oldAverageLine.Equals(AverageLine))
                {
                    _averageLinePen = Pens.MakePen(_key, _lineThickness, _opacity);
                    _oldAverageLine = AverageLine.Clone();
                }
                return _averageLinePen;
            }
            private set
            {
                _averageLinePen = value;
            }
        }

        /// <summary>
        /// Both fields start null, so each pen is built on its first get.
        /// </summary>
        private static Pen _trendLinePen;
        private static Pen _averageLinePen;
        #endregion

        #region 集合竞价类型
        /// <summary>
        /// 分时图集合竞价类别
        /// </summary>
        public static AuctionType BeforeAuctionType { get { return ChartConfig.Instance.ChartOperation.BeforeAuctionType; } set { ChartConfig.Instance.ChartOperation.BeforeAuctionType = value; } }
        #endregion // 集合竞价

        #region 分时叠加品种
        /// <summary>
        /// 获取品种叠加的画笔头
        /// </summary>
        public static string GetOverlapBrushkey(string overlapBrushKey)
        {
            // Any key other than the three names, null included, is returned unchanged. For
            // example, "OverlapLineTwo" returns OverlapLineTwo's configured BrushKey, while
            // "SomeKey" returns "SomeKey".
            string brushKey = overlapBrushKey;
            // Matches by exact, case-sensitive string equality.
            if("OverlapLineOne" == overlapBrushKey)
            {
                brushKey = ChartConfig.Instance.ChartOperation.OverlapLineOne.BrushKey;
            }
            else if("OverlapLineTwo" == overlapBrushKey)
            {
                brushKey = ChartConfig.Instance.ChartOperation.OverlapLineTwo.BrushKey;
            }
            else if("OverlapLineThree" == overlapBrushKey)
            {
                brushKey = ChartConfig.Instance.ChartOperation.OverlapLineThree.BrushKey;
            }
            return brushKey;
        }
        #endregion // 分时叠加品种

        #region 弹出窗口
        public static void OpenChartConfigWindow()
        {
            bool isSaveSkin = false;
            bool isShowCustomMaintenance = false;
            // The dialog is owned by the main window and centred on it. It is sized to its
            // content, cannot be resized, and has no standard window frame.
            var dialog = new WeldalioWindow(isSaveSkin, isShowCustomMaintenance)
            {
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = true,
                Owner = Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None
            };
            // Subscribe before ShowDialog, which blocks. This way the save runs on every close,
            // including an Esc close, which is enabled just below.
            dialog.Closed += Dialog_Closed;
            dialog.EnableEscapeQuit();
            dialog.HideMaxAndMinBtn();
            // The title text is looked up by resource key, not given literally.
            dialog.SetTitleContentByKey("ChartSetting.ChartManager");
            dialog.Content = new ChartSetTabControl();
            // Blocks until the dialog closes, and Dialog_Closed has saved the config by the time
            // this returns.
            dialog.ShowDialog();
        }

        /// <summary>
        /// Saves through ConfigManager each time a dialog closes, and each dialog gets its own
        /// subscription.
        /// </summary>
        private static void Dialog_Closed(object sender, System.EventArgs e)
        {
            ConfigManager.ConfigSave();
        }
        #endregion // 弹出窗口

        /// <summary>
        /// Rebuilds both pens from the current settings without refreshing the snapshots. A later
        /// get rebuilds again only if the setting differs from the one the last lazy build saw.
        /// </summary>
        public static void ReloadPen()
        {
            TrendLinePen = Pens.MakePen(TrendLine.BrushKey, TrendLine.LineThickness, TrendLine.Opacity);
            AverageLinePen = Pens.MakePen(AverageLine.BrushKey, AverageLine.LineThickness, AverageLine.Opacity);
        }
    }
    
}
